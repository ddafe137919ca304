extern alias Valtedor007;

using System;
using System.IO;
using System.Linq;
using Valtedor007::Valtedor;
using Valtedor007::ValtedorLibrary;
using Valtedor007::ValtedorWebApiRequest;
using Valtedor007::ValtedorWebApiResponse;
using WebApiStandIn;
using Xunit;

namespace Suite.Tests.WebApi
{
    public sealed class WebApiStandInFixture : IDisposable
    {
        public readonly WebApiServer Server = new WebApiServer(0, Path.Combine(AppContext.BaseDirectory, "webapi-data.xml")).Start();

        public void Dispose() => Server.Dispose();
    }

    /// <summary>The 007 facades against the web API stand-in. The library keeps one token per process, so these run one at a time.</summary>
    [Collection("web api")]
    public class ValtedorWebApiTests : IClassFixture<WebApiStandInFixture>
    {
        public ValtedorWebApiTests(WebApiStandInFixture fixture)
        {
            ValtedorInit init = new ValtedorInit();
            init.setClientID("tests");
            init.setClientKey("key");
            init.setClientVersion("1.0");
            init.setServerUrl(fixture.Server.Url);
        }

        static LoginResponse LogIn(string password = "secret")
        {
            user user = new user { email = "parent@example.com", password = ValtedorUtility.getInstance.doMd5Hash(password) };
            return new ValtedorAuthentication().doLogin(user, new device { signature1 = "001122334455", signature2 = "DISK1" });
        }

        [Fact]
        public void LogInStoresTheSessionForTheAccountCalls()
        {
            LoginResponse login = LogIn();
            Assert.Equal("000", login.getStatusCode());
            Assert.Equal(login.session.token, ValtedorUtility.getInstance.getToken());

            ValtedorUser valtedorUser = new ValtedorUser();
            Assert.Equal("000", valtedorUser.getAccountInfo().getStatusCode());
            Assert.Equal("000", valtedorUser.resetPasswordRequest(new user { email = "parent@example.com" }).getStatusCode());

            LoginResponse refused = LogIn("wrong");
            Assert.NotEqual("000", refused.getStatusCode());
            Assert.Null(refused.session);
        }

        [Fact]
        public void CreatedProfileIsListedWithTheAccountsChildren()
        {
            LogIn();
            ValtedorUser valtedorUser = new ValtedorUser();
            int before = valtedorUser.listAllProfiles().profileslist.Length;

            Assert.Equal("000", valtedorUser.createProfile(new requestProfile()).getStatusCode());

            ListAllProfilesResponse profiles = valtedorUser.listAllProfiles();
            Assert.Equal(before + 1, profiles.profileslist.Length);
            Assert.Contains(profiles.profileslist, p => p.name == "Anna" && p.id == "1");
        }

        [Fact]
        public void DeviceIsRegisteredAndGetsTokensAndServers()
        {
            LogIn();
            ValtedorDeviceManagement devices = new ValtedorDeviceManagement();
            RegisterDeviceResponse registered = devices.registerDevice(new device { signature1 = "aa", signature2 = "bb" });
            Assert.Equal("000", registered.getStatusCode());
            Assert.NotNull(registered.device);
            Assert.Single(devices.getTokenForDevice(new device(), new requestProfile()).tokens);
            Assert.NotEmpty(devices.getServerList(new requestRegions()).regions);
            Assert.Equal("000", devices.lockDeviceToApp(new device()).getStatusCode());
        }

        [Fact]
        public void FilterSettingsOfAProfileReadBackWhatWasSet()
        {
            LogIn();
            ValtedorFilterConfiguration filter = new ValtedorFilterConfiguration();
            requestProfile profile = new requestProfile();
            Assert.NotEmpty(filter.listAllCategories().categories);

            Assert.Equal("000", filter.setTimeZoneForProfile(profile, new requestTimeZone()).getStatusCode());
            Assert.NotNull(filter.getTimeZoneForProfile(profile).timezone);

            int urls = filter.listUrlOverridesForProfile(profile).urlOverrides?.Length ?? 0;
            Assert.Equal("000", filter.addUrlOverrideForProfile(profile, new urlOverride()).getStatusCode());
            Assert.Equal(urls + 1, filter.listUrlOverridesForProfile(profile).urlOverrides.Length);

            int limits = filter.listTimeLimitsForProfile(profile).timelimits?.Length ?? 0;
            filter.addTimeLimitsForProfile(profile, new[] { new requestTimeLimit(), new requestTimeLimit() });
            Assert.Equal(limits + 2, filter.listTimeLimitsForProfile(profile).timelimits.Length);
            Assert.Equal("000", filter.removeTimeLimitsForProfile(profile, new[] { new requestTimeLimit() }).getStatusCode());
            Assert.Equal(limits + 1, filter.listTimeLimitsForProfile(profile).timelimits.Length);
        }

        [Fact]
        public void EmailReportConfigIsCreatedReadAndDeleted()
        {
            LogIn();
            ValtedorReports reports = new ValtedorReports();
            Assert.Equal("000", reports.createEmailReportConfig(new requestEmailReportConfig()).getStatusCode());
            Assert.NotNull(reports.getEmailReportConfig().emailReportConfig);
            Assert.Equal("000", reports.deleteEmailReportConfig().getStatusCode());
            Assert.NotEqual("000", reports.getEmailReportConfig().getStatusCode());

            Assert.Equal("000", reports.requestDownloadableReport(new requestReportFilters()).getStatusCode());
            Assert.NotNull(reports.getDownloadableReport().downloadReport);
        }

        [Fact]
        public void SubscriptionAnswersAsForAnAccountWithNoPaidOrder()
        {
            LogIn();
            ValtedorSubscription subscription = new ValtedorSubscription();
            ListAllOrdersResponse orders = subscription.listAllOrders();
            Assert.Equal("000", orders.getStatusCode());
            Assert.True(orders.orders == null || orders.orders.Length == 0);
            Assert.NotEmpty(subscription.listSubscriptionTypes().subscriptionTypes);
            Assert.NotEqual("000", subscription.createOrder(new requestOrder(), new[] { new device() }).getStatusCode());
            Assert.NotEqual("000", subscription.cancelOrder(new requestOrder()).getStatusCode());
        }

        [Fact]
        public void UnblockRequestSettingsReadBackWhatWasSet()
        {
            LogIn();
            RequestList requests = new RequestList();
            Assert.Equal("000", requests.updateUnblockRequestSettings(new requestUnblockRequestSetting()).getStatusCode());
            Assert.NotNull(requests.getUnblockRequestSettings().unblockRequestSetting);
            Assert.Equal("000", requests.getUnblockRequestSummary().getStatusCode());
            Assert.Equal("000", requests.listAllUnblockRequests(new requestUnblockRequestFilters(), new requestRange()).getStatusCode());
        }

        /// <summary>DalmeNex's order: log-in, profiles, integration for the domain, its maps, then delete, update and create.</summary>
        [Fact]
        public void DomainUsersAreMappedToChildProfiles()
        {
            Assert.Equal("000", LogIn().getStatusCode());
            Assert.Equal("000", new ValtedorUser().listAllProfiles().getStatusCode());
            WindowsActiveDirectory directory = new WindowsActiveDirectory();
            requestIntegration integration = new requestIntegration { domain = new requestIntegrationDomain { name = "SCHOOL" }, type = "windows_active_directory" };
            RequestIntegrationResponse requested = directory.requestIntegration(integration);
            Assert.Equal("000", requested.getStatusCode());
            integration.id = requested.integration.id;
            Assert.Equal(integration.id, directory.requestIntegration(integration).integration.id);

            CreateExternalUserMappingResponse created = directory.createExternalUserMapping(integration, new[]
            {
                new requestUserMap { name = "pupil1", childId = "1", email = "p1@school", organisationUnit = "OU=Year1" },
                new requestUserMap { name = "pupil2", childId = "2", email = "p2@school", organisationUnit = "OU=Year1" },
            });
            Assert.Equal("000", created.getStatusCode());
            Assert.Equal("Anna", created.userMaps.Single(m => m.name == "pupil1").childName);

            string pupil1 = created.userMaps.Single(m => m.name == "pupil1").id;
            string pupil2 = created.userMaps.Single(m => m.name == "pupil2").id;
            Assert.Equal("000", directory.deleteExternalUserMapping(integration, new[] { new requestUserMap { id = pupil1, name = "pupil1" } }).getStatusCode());
            UpdateExternalUserMappingResponse updated = directory.updateExternalUserMapping(integration, new[] { new requestUserMap { id = pupil2, name = "pupil2", childId = "1", email = "p2@school", organisationUnit = "OU=Year2" } });
            Assert.Equal("Anna", updated.userMaps.Single().childName);

            responseUserMap map = directory.listExternalUserMapping(integration).userMaps.Single();
            Assert.Equal(("pupil2", "1", "OU=Year2"), (map.name, map.childId, map.organisationUnit));
            Assert.NotEqual("000", directory.deleteExternalUserMapping(integration, new[] { new requestUserMap { id = pupil1 } }).getStatusCode());
        }

        [Fact]
        public void ErrorsComeBackAsStatusCodes()
        {
            LogIn();
            ValtedorUtility.getInstance.setToken("expired");
            Assert.Equal("001", new ValtedorUser().listAllProfiles().getStatusCode());

            Assert.Equal("10002", new dataTransmission().sendData("user/listAllProfiles", null).status.code);

            new ValtedorInit().setServerUrl(null);
            StatusResponse noUrl = new ValtedorUser().listAllProfiles();
            Assert.Equal(("10003", "Set server Url"), (noUrl.getStatusCode(), noUrl.getStatus()));

            new ValtedorInit().setServerUrl("not a url/");
            Assert.Equal("10001", new ValtedorUser().listAllProfiles().getStatusCode());
        }

        /// <summary>Network turns a refused connection into text, which comes back as 10003 with that text.</summary>
        [Fact]
        public void NoServerGivesTheConnectionError()
        {
            new ValtedorInit().setServerUrl("http://127.0.0.1:1/api/");
            StatusResponse refused = new ValtedorUser().listAllProfiles();
            Assert.Equal("10003", refused.getStatusCode());
            Assert.Contains("refused", refused.getStatus(), StringComparison.OrdinalIgnoreCase);
        }
    }
}
