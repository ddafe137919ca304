using System;
using FilterServiceStandIn;
using TelroTor;
using Xunit;

namespace Suite.Tests.WeldaRel
{
    /// <summary>What the 002 screens do through Service.Instance.SendCommand, as the screens run it.</summary>
    [Collection("filter service")]
    public class GalberaPipeTests
    {
        readonly FilterServiceFixture standIn;

        public GalberaPipeTests(FilterServiceFixture standIn) => this.standIn = standIn;

        static CommandResponse Run(Command command, params string[] nameValues)
        {
            // Arguments come in name/value pairs. An odd count throws IndexOutOfRangeException on
            // nameValues[i + 1].
            for (int i = 0; i < nameValues.Length; i += 2)
                command.setArgument(nameValues[i], nameValues[i + 1]);
            return command.execute();
        }

        static CommandResponse LogIn(string user = "parent@example.com", string password = "secret", string uninstall = "0")
        {
            // Authentication is only sent after Initialize succeeds, which is the order the
            // screens use.
            Assert.Equal(1, Run(new InitializeCommand()).getStatus());
            // S2 is built from the user name, so each account logs in as a different machine. S3
            // is left empty.
            return Run(new AuthenticationCommand(), "UserName", user, "Password", password, "Command", "0", "Uninstall", uninstall, "S2", "WD-SERIAL-" + user, "S3", "");
        }

        [Fact]
        public void LogInWithInitializeAndAuthentication()
        {
            CommandResponse login = LogIn();
            Assert.Equal((int)ResponseStatus.COMMAND_SUCCESS, login.getStatus());
            Assert.Equal("Success", login.getArgumentForIndex("Status"));
        }

        [Fact]
        public void DeviceSetUpChecksInUpdatesTheTokenAndRegisters()
        {
            LogIn();
            Assert.Equal(1, Run(new CheckInCommand()).getStatus());
            Assert.Equal(1, Run(new TokenUpdateCommand()).getStatus());
            CommandResponse registered = Run(new RegisterDeviceCommand());
            Assert.Equal(("Success", 1), (registered.getArgumentForIndex("Status"), registered.getStatus()));
        }

        [Fact]
        public void ChildListAndUserMapReadBackWhatWasSet()
        {
            LogIn();
            // Each child is uuid::name::age::filter level::thumbnail followed by ';'. Anna has no
            // thumbnail, so her entry ends in "::;".
            Assert.Equal("101::Anna::9::5::;102::Ben::12::6::bg_color(255,0,16)text_color(255,255,255);", Run(new ChildListCommand()).getArgumentForIndex("ChildList"));
            CommandResponse set = Run(new SetSysElranexUserMapCommand(), "UserMap", "S-1-5-21-1000-1001,102;");
            Assert.Equal(("Success", 1), (set.getArgumentForIndex("Status"), set.getStatus()));
            Assert.Contains("S-1-5-21-1000-1001,102;", Run(new GetSysElranexUserMapCommand()).getArgumentForIndex("UserMap"));
        }

        [Fact]
        public void DashboardUrlIsTheAccountsDashboard()
        {
            LogIn();
            CommandResponse dashboard = Run(new GetDashboardUrlCommand());
            Assert.Equal(1, dashboard.getStatus());
            Assert.Equal("https://dashboard.valtedor.example/account/acc-1", dashboard.getArgumentForIndex("URL"));
        }

        /// <summary>The uninstall run asks 520 first; only a log-in with Uninstall,1 lets it pass.</summary>
        [Fact]
        public void UninstallGatePassesAfterAnUninstallLogIn()
        {
            Assert.Equal("FAILED", Run(new GetUninstallAuthStatusCommand()).getArgumentForIndex("Status"));
            Assert.Equal(1, LogIn(uninstall: "1").getStatus());
            Assert.Equal("PASSED", Run(new GetUninstallAuthStatusCommand()).getArgumentForIndex("Status"));
        }

        [Fact]
        public void BlockedAppsOfAUserReadBackWhatWasSet()
        {
            LogIn();
            Assert.Equal(1, Run(new BlockExeCommand(), "User", "kid", "UserSid", "S-1-5-21-1000-1001", "BlackList", @"C:\Games\a.exe,C:\Games\b.exe").getStatus());
            Assert.Equal(@"C:\Games\a.exe,C:\Games\b.exe", Run(new GetBlockedExeListCommand(), "User", "kid").getArgumentForIndex("BlockedExeList"));
            Assert.Equal(1, Run(new AllowExeCommand(), "User", "kid", "UserSid", "S-1-5-21-1000-1001", "AllowList", "Clear").getStatus());
            // "Clear" empties the list, and an empty list reads back as "NIL".
            Assert.Equal("NIL", Run(new GetBlockedExeListCommand(), "User", "kid").getArgumentForIndex("BlockedExeList"));
        }

        [Fact]
        public void DeviceListHasTheAccountsDevices()
        {
            LogIn();
            Assert.StartsWith("dev-1,Office PC,Windows;", Run(new GetDeviceListCommand()).getArgumentForIndex("DeviceList"));
        }

        [Fact]
        public void WrongPasswordGivesTheServicesFailureText()
        {
            CommandResponse refused = LogIn(password: "wrong");
            Assert.Equal(("Invalid username or password", 0), (refused.getArgumentForIndex("Status"), refused.getStatus()));
        }

        [Fact]
        public void RegistrationPastTheDeviceLimitAsksForAnUpgrade()
        {
            LogIn("full@example.com");
            // These two results are not checked. They are the steps needed before registration can
            // reach the device limit.
            Run(new CheckInCommand());
            Run(new TokenUpdateCommand());
            CommandResponse registered = Run(new RegisterDeviceCommand());
            Assert.Equal(0, registered.getStatus());
            Assert.Contains("Upgrade", registered.getArgumentForIndex("Status"));
        }

        /// <summary>A reply longer than one read of the pipe comes back whole.</summary>
        [Fact]
        public void LongChildListArrivesWhole()
        {
            LogIn();
            Account account = standIn.Service.State.Accounts[0];
            int before = account.Children.Count;
            // Each entry is about 30 characters, e.g. "9149::Child number 149::10::7::;" is 32, so
            // 150 of them pass 4096 characters.
            for (int i = 0; i < 150; i++)
                account.Children.Add(new Child { Uuid = "9" + i, Name = "Child number " + i, Age = "10", FilterLevel = "7", Thumbnail = "" });
            try
            {
                string list = Run(new ChildListCommand()).getArgumentForIndex("ChildList");
                Assert.True(list.Length > 4096);
                Assert.EndsWith("9149::Child number 149::10::7::;", list);
            }
            finally
            {
                account.Children.RemoveRange(before, 150);
            }
        }

        /// <summary>Pipe.read of the reply to one request, on a pipe of its own.</summary>
        static bool ReadReply()
        {
            Pipe pipe = new Pipe();
            string request = "261;";
            long length = 0;
            string input = "";
            // If the write fails, && skips the read and the result is false.
            return pipe.write(0, ref request) && pipe.read(ref length, ref input);
        }

        /// <summary>A reply that does not decrypt, or that the service cuts off, is a failed read, not a crash or an endless read.</summary>
        [Fact]
        public void BrokenRepliesAreFailedReads()
        {
            // Stopping the service frees the pipe name, so AnswerOnce can serve one canned reply
            // on it.
            standIn.Service.Dispose();
            try
            {
                // The program's own pipe finds the service gone, so it connects anew afterwards.
                Run(new InitializeCommand());
                // The length 5 matches the five bytes sent, but the bytes do not decrypt.
                Assert.False(FilterServiceFixture.AnswerOnce("galbera_pipe", "5\r\nabcde", ReadReply));
                // The header promises 100 bytes but only 5 arrive before the reply is cut off. The
                // read must stop and fail instead of waiting.
                Assert.False(FilterServiceFixture.AnswerOnce("galbera_pipe", "100\r\nabcde", ReadReply));
            }
            finally
            {
                // Later tests in the collection need a running service, so it is restarted even
                // when an assert fails.
                standIn.Restart();
            }
        }

        [Fact]
        public void NoServiceGivesTheConnectionError()
        {
            standIn.Service.Dispose();
            try
            {
                CommandResponse response = Run(new InitializeCommand());
                Assert.Equal((int)ResponseStatus.COMMAND_FAILED, response.getStatus());
                // With the service gone, Initialize reports failure through its status and this
                // text rather than throwing.
                Assert.Equal("Connection Error.! Try Again.!", response.getArgumentForIndex("Status"));
            }
            finally
            {
                standIn.Restart();
            }
        }
    }
}
