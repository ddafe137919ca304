using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UI.Models;
using Valtedor.Results;
using Valtedor.Service;
using Valtedor.Service.Command;
using Valtedor.Service.JsonModels;
using Valtedor.Utils;
using Xunit;
using ParentMode = UI.Models.ParentMode;

namespace Suite.Tests.UI
{
    /// <summary>What the UI does through IPCService and its command classes against the stand-in on valtedor_pipe.</summary>
    [Collection("filter service")]
    public class ValtedorPipeTests
    {
        readonly FilterServiceFixture standIn;

        public ValtedorPipeTests(FilterServiceFixture standIn) => this.standIn = standIn;

        static async Task<LoginResponse> LogIn(string email = "parent@example.com", string password = "secret")
        {
            // The password is sent as its MD5 hash, never as plain text.
            Result<LoginResponse> login = await new LoginCommand(new LoginCommand.Params(email, CryptoUtils.MD5(password), null)).ExecuteAsync();
            Assert.True(login.Success, (login as IErrorResult)?.Message);
            return login.Data;
        }

        static ApiException Error<T>(Result<T> result)
        {
            Assert.True(result.Failure);
            // A failed result carries the service's code and message as an ApiException behind
            // IErrorResult.
            return Assert.IsType<ApiException>(((IErrorResult)result).Exception);
        }

        [Fact]
        public async Task LogInReadsTheAccountItsChildrenAndTheDeviceState()
        {
            LoginResponse login = await LogIn();
            Assert.Equal(("acc-1", "Pat Parent"), (login.User.Uuid, login.User.Name));
            Assert.Contains(login.ManagedUsers, child => child.UUID == "101" && child.Name == "Anna");
            Assert.Equal("4.1.526", login.UpdateInfo.CurrentVersion);
            Assert.NotNull(login.UserMap);
            Assert.NotNull(login.ParentMode);
        }

        [Fact]
        public async Task ChildIsMappedToAnAccountAndUnmapped()
        {
            // Commands on the account follow a login, while the update check, password reset and
            // uninstall info need none.
            await LogIn();
            Assert.True((await new SetSysElranexUserMapCommand(new Dictionary<string, string> { ["S-1-5-21-7"] = "102" }).ExecuteAsync()).Success);
            Assert.Equal("102", (await LogIn()).UserMap["S-1-5-21-7"]);
            // The map is sent whole, so an empty one removes the entry added above.
            Assert.True((await new SetSysElranexUserMapCommand(new Dictionary<string, string>()).ExecuteAsync()).Success);
            Assert.False((await LogIn()).UserMap.ContainsKey("S-1-5-21-7"));
        }

        [Fact]
        public async Task AddedChildIsAManagedUserOfTheAccount()
        {
            await LogIn();
            Result<AddManagedUserResponse> added = await new AddChildCommand(new AddChildCommand.Params("Dora", new DateTime(2015, 4, 1), 7, null)).ExecuteAsync();
            Assert.Equal("Dora", added.Data.ManagedUser.Name);
            Assert.Contains((await LogIn()).ManagedUsers, child => child.UUID == added.Data.ManagedUser.UUID);
        }

        [Fact]
        public async Task RegistrationStopsAtTheDeviceLimit()
        {
            await LogIn();
            Assert.True((await new RegisterDeviceCommand().ExecuteAsync()).Success);
            Assert.True((await LogIn()).DeviceRegistered);

            // Logging in as this account, which is at its device limit, makes registration fail
            // with code 613.
            await LogIn("full@example.com");
            Assert.Equal(613, Error(await new RegisterDeviceCommand().ExecuteAsync()).Code);
        }

        [Fact]
        public async Task ParentModeIsSwitchedOnAndOff()
        {
            await LogIn();
            // The end time goes to the service as a Unix timestamp and must come back equal.
            long end = DateTimeUtils.ToUnixTimestamp(DateTime.Now.AddMinutes(30));
            Assert.True((await new EnableParentModeCommand(new ParentMode(ParentMode.ParentModeType.Mins30, end)).ExecuteAsync()).Success);
            // Mins30 is read back as type 1.
            Assert.Equal((1, end), ((await LogIn()).ParentMode.ParentModeType, (await LogIn()).ParentMode.EndTime));
            Assert.True((await new DisableParentModeCommand().ExecuteAsync()).Success);
            Assert.Equal(0, (await LogIn()).ParentMode.ParentModeType);
        }

        [Fact]
        public async Task UpdateCheckGivesTheVersionsAndWhenItRan()
        {
            Result<UpdateInfo> update = await new CheckForUpdatesCommand().ExecuteAsync();
            Assert.Equal(("4.1.526", "4.2.0"), (update.Data.CurrentVersion, update.Data.LatestVersion));
            // LastChecked must be no more than a minute old.
            Assert.True(update.Data.LastChecked.ParseUnixTimestamp() > DateTime.Now.AddMinutes(-1));
        }

        [Fact]
        public async Task PasswordResetIsSentForAKnownEmailOnly()
        {
            Assert.True((await new ResetPasswordCommand("parent@example.com").ExecuteAsync()).Success);
            Assert.Equal("No account with this email", Error(await new ResetPasswordCommand("nobody@example.com").ExecuteAsync()).Message);
        }

        [Fact]
        public async Task MigratedDeviceIsRegisteredWithTheAccount()
        {
            await LogIn();
            // Clearing the registration gives the migration a device to register, and the shared
            // state is left registered.
            standIn.Service.State.Registered = null;
            Assert.True((await new MigrateDeviceCommand().ExecuteAsync()).Success);
            Assert.True((await LogIn()).DeviceRegistered);
        }

        [Fact]
        public async Task UrlIsHandedToTheService()
        {
            await LogIn();
            Assert.True((await new LaunchUrlCommand("https://www.valtedor.example/help").ExecuteAsync()).Success);
            Assert.Contains("https://www.valtedor.example/help", standIn.Service.State.LaunchedUrls);
        }

        [Fact]
        public async Task UninstallInfoSaysWhetherSignInIsNeeded()
        {
            Result<UninstallInfo> info = await new UninstallInfoCommand().ExecuteAsync();
            Assert.True(info.Data.Authentication);
        }

        [Fact]
        public async Task LogInErrorsCarryTheServicesCodeAndMessage()
        {
            ApiException wrongPassword = Error(await new LoginCommand(new LoginCommand.Params("parent@example.com", CryptoUtils.MD5("wrong"), null)).ExecuteAsync());
            Assert.Equal((101, "Invalid email or password"), (wrongPassword.Code, wrongPassword.Message));
            // This account's login fails with its own code, 108, not the wrong-password code 101.
            Assert.Equal(108, Error(await new LoginCommand(new LoginCommand.Params("falcon@example.com", CryptoUtils.MD5("secret"), null)).ExecuteAsync()).Code);
        }

        [Fact]
        public async Task NoServiceIsAFailedResult()
        {
            // Unlike the 010 notifier, which waits, the UI's command gives a failed result holding
            // a TimeoutException when no service is present.
            standIn.Service.Dispose();
            try
            {
                Result<UpdateInfo> update = await new CheckForUpdatesCommand().ExecuteAsync();
                Assert.True(update.Failure);
                Assert.IsType<TimeoutException>(((IErrorResult)update).Exception);
            }
            finally
            {
                standIn.Restart();
            }
        }
    }
}
