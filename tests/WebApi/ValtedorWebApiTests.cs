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
        /// <summary>
        /// The URL is read back from the running server, so the tests never hard-code an address.
        /// The data file is resolved from the build output directory, so the tests do not depend on
        /// the working directory.
        /// </summary>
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
            // Later facades are created without a token, so they can only authenticate through
            // this stored value.
            Assert.Equal(login.session.token, ValtedorUtility.getInstance.getToken());

            ValtedorUser valtedorUser = new ValtedorUser();
            Assert.Equal("parent@example.com", valtedorUser.getAccountInfo().account.email);

            LoginResponse refused = LogIn("wrong");
            Assert.NotEqual("000", refused.getStatusCode());
            // A refused log-in is reported through the status code with no session, not as an
            // exception.
            Assert.Null(refused.session);
        }

        /// <summary>A new parent signs up, can log in, and the same e-mail cannot sign up again; a reset needs no session.</summary>
        [Fact]
        public void CreatedAccountCanLogIn()
        {
            // With the token cleared, the password reset below shows it needs no session.
            ValtedorUtility.getInstance.setToken(null);
            requestAccount account = new requestAccount { email = "new@example.com", password = ValtedorUtility.getInstance.doMd5Hash("fresh"), newsletter = "true" };
            ValtedorUser valtedorUser = new ValtedorUser();
            Assert.Equal("000", valtedorUser.resetPasswordRequest(new user { email = "parent@example.com" }).getStatusCode());
            Assert.Equal("000", valtedorUser.createUser(account, new requestCaptcha(), new device()).getStatusCode());
            // Signing up again with the same e-mail must be refused.
            Assert.NotEqual("000", valtedorUser.createUser(account, new requestCaptcha(), new device()).getStatusCode());

            // account.password is already hashed, so it is passed as is.
            LoginResponse login = new ValtedorAuthentication().doLogin(new user { email = account.email, password = account.password }, new device());
            Assert.Equal("000", login.getStatusCode());
            Assert.Equal(("new@example.com", "true"), (valtedorUser.getAccountInfo().account.email, valtedorUser.getAccountInfo().account.newsletter));
        }

        [Fact]
        public void ProfileIsCreatedWithANameRenamedAndDeletedById()
        {
            LogIn();
            ValtedorUser valtedorUser = new ValtedorUser();
            responseProfile created = valtedorUser.createProfile(new requestProfile { name = "Dora" }).profile;
            Assert.Equal("Dora", created.name);
            Assert.Contains(valtedorUser.listAllProfiles().profileslist, p => p.id == created.id && p.name == "Dora");

            Assert.Equal("000", valtedorUser.updateProfile(new requestProfile { id = created.id, name = "Dorothy" }).getStatusCode());
            Assert.Contains(valtedorUser.listAllProfiles().profileslist, p => p.id == created.id && p.name == "Dorothy");

            Assert.Equal("000", valtedorUser.deleteProfile(new requestProfile { id = created.id }).getStatusCode());
            Assert.DoesNotContain(valtedorUser.listAllProfiles().profileslist, p => p.id == created.id);
            // Once the id is gone, a second delete is an error rather than a no-op.
            Assert.NotEqual("000", valtedorUser.deleteProfile(new requestProfile { id = created.id }).getStatusCode());
        }

        [Fact]
        public void DeviceIsRegisteredAndGetsTokensAndServers()
        {
            LogIn();
            ValtedorDeviceManagement devices = new ValtedorDeviceManagement();
            device device = new device { signature1 = "aa", signature2 = "bb" };
            RegisterDeviceResponse registered = devices.registerDevice(device);
            Assert.Equal("000", registered.getStatusCode());
            Assert.NotNull(registered.device.id);
            token token = Assert.Single(devices.getTokenForDevice(device, new requestProfile { id = "2" }).tokens);
            Assert.Equal("2", token.profileId);
            // "aabb" is signature1 followed by signature2 of the device registered above. Its hash
            // must resolve to Ben's profile.
            Assert.Equal("Ben", devices.getMDMProfileForHash(new requestHash { value = ValtedorUtility.getInstance.doMd5Hash("aabb") }).profile.name);
            Assert.Equal("127.0.0.1", Assert.Single(devices.getServerList(new requestRegions { region = "eu" }).regions).server);
            Assert.Equal("000", devices.lockDeviceToApp(device).getStatusCode());
        }

        [Fact]
        public void FilterSettingsOfAProfileReadBackWhatWasSet()
        {
            LogIn();
            ValtedorFilterConfiguration filter = new ValtedorFilterConfiguration();
            requestProfile profile = new requestProfile { id = "1" };
            Assert.Equal(new[] { "Chat" }, filter.listSubCategories(new category { id = "3" }).categories.Select(c => c.name));
            Assert.Equal(new[] { "1", "2" }, filter.listBlockedCategoriesForFilterLevel(new requestFilterLevel { id = "2" }).categories.Select(c => c.id));

            Assert.Equal("000", filter.setTimeZoneForProfile(profile, new requestTimeZone { name = "Europe/Vienna" }).getStatusCode());
            Assert.Equal("Europe/Vienna", filter.getTimeZoneForProfile(profile).timezone.name);

            requestTimeLimit school = new requestTimeLimit { day = "monday", start = "08:00", end = "13:00" };
            // The add result is not checked. The remove and the list below show that both entries
            // were stored.
            filter.addTimeLimitsForProfile(profile, new[] { school, new requestTimeLimit { day = "sunday", start = "10:00", end = "12:00" } });
            // Limits are removed by matching the whole entry, not by id. Afterwards only the
            // Sunday limit is left.
            Assert.Equal("000", filter.removeTimeLimitsForProfile(profile, new[] { school }).getStatusCode());
            Assert.Equal("sunday", Assert.Single(filter.listTimeLimitsForProfile(profile).timelimits).day);
        }

        [Fact]
        public void UrlOverridesAreKeptPerProfileAndRemovedById()
        {
            LogIn();
            ValtedorFilterConfiguration filter = new ValtedorFilterConfiguration();
            requestProfile anna = new requestProfile { id = "1" }, ben = new requestProfile { id = "2" };
            responseUrlOverride games = filter.addUrlOverrideForProfile(anna, new urlOverride { url = "games.example", allow = "false" }).urlOverride;
            filter.addUrlOverrideForProfile(anna, new urlOverride { url = "school.example", allow = "true" });
            filter.addUrlOverrideForProfile(ben, new urlOverride { url = "news.example", allow = "true" });

            // Only the id is filled in. Removal must not depend on url or allow.
            Assert.Equal("000", filter.removeUrlOverridesForProfile(anna, new[] { new urlOverride { id = games.id } }).getStatusCode());
            Assert.Equal(("school.example", "true"), filter.listUrlOverridesForProfile(anna).urlOverrides.Select(u => (u.url, u.allow)).Single());
            // Ben's override survives the removal on Anna's profile, so overrides are kept per
            // profile.
            Assert.Equal("news.example", Assert.Single(filter.listUrlOverridesForProfile(ben).urlOverrides).url);
        }

        /// <summary>Anna's reports: two on 2026-12-01 (one blocked), one on 2026-12-02.</summary>
        [Fact]
        public void ReportsAreListedByProfileAndSummed()
        {
            LogIn();
            ValtedorReports reports = new ValtedorReports();
            requestReportFilters anna = new requestReportFilters { profileId = "1" };
            // Sorted newest first and capped at 2 of Anna's 3 reports: the 12-02 report, then one
            // of the 12-01 ones.
            ListAllReportsResp listed = reports.listAllReports(anna, new requestSort { field = "date", order = "desc" }, new requestRange { start = "0", count = "2" });
            Assert.Equal(new[] { "2026-12-02", "2026-12-01" }, listed.reports.Select(r => r.date));
            Assert.All(listed.reports, r => Assert.Equal("1", r.profileId));

            responseReportSummary summary = reports.getReportSummary(anna).reportSummary;
            // Of 3 reports, 1 is blocked, so allowed is 3 − 1 = 2.
            Assert.Equal(("2", "1"), (summary.allowed, summary.blocked));
            // The graph counts per day in ascending date order: 12-01 → 2, 12-02 → 1.
            Assert.Equal(new[] { ("2026-12-01", "2"), ("2026-12-02", "1") }, reports.getUsageGraph(anna).graph.points.Select(p => (p.date, p.count)));
        }

        [Fact]
        public void EmailReportConfigIsCreatedReadAndDeleted()
        {
            LogIn();
            ValtedorReports reports = new ValtedorReports();
            Assert.Equal("000", reports.createEmailReportConfig(new requestEmailReportConfig { frequency = "weekly", type = "activity" }).getStatusCode());
            Assert.Equal("weekly", reports.getEmailReportConfig().emailReportConfig.frequency);
            Assert.Equal("000", reports.deleteEmailReportConfig().getStatusCode());
            // After the delete, reading the config is an error rather than an empty config.
            Assert.NotEqual("000", reports.getEmailReportConfig().getStatusCode());

            Assert.Equal("000", reports.requestDownloadableReport(new requestReportFilters()).getStatusCode());
            Assert.NotNull(reports.getDownloadableReport().downloadReport.url);
        }

        [Fact]
        public void SubscriptionAnswersAsForAnAccountWithNoPaidOrder()
        {
            LogIn();
            ValtedorSubscription subscription = new ValtedorSubscription();
            ListAllOrdersResponse orders = subscription.listAllOrders();
            Assert.Equal("000", orders.getStatusCode());
            // An account without orders may answer with either a null or an empty array; both are
            // accepted.
            Assert.True(orders.orders == null || orders.orders.Length == 0);
            Assert.NotEmpty(subscription.listSubscriptionTypes().subscriptionTypes);
            // An empty order request must be rejected even with a device attached.
            Assert.NotEqual("000", subscription.createOrder(new requestOrder(), new[] { new device() }).getStatusCode());
            Assert.NotEqual("000", subscription.cancelOrder(new requestOrder()).getStatusCode());
        }

        [Fact]
        public void UnblockRequestIsAnsweredById()
        {
            LogIn();
            RequestList requests = new RequestList();
            Assert.Equal("000", requests.updateUnblockRequestSettings(new requestUnblockRequestSetting { enabled = "true" }).getStatusCode());
            Assert.Equal("true", requests.getUnblockRequestSettings().unblockRequestSetting.enabled);

            requestUnblockRequestFilters pending = new requestUnblockRequestFilters { status = "pending" };
            responseUnblockRequest first = requests.listAllUnblockRequests(pending, new requestRange())
                .unblockRequests.First();
            int before = int.Parse(requests.getUnblockRequestSummary().unblockRequestSummary.pending);
            Assert.Equal("000", requests.updateUnblockRequest(new requestUnblockRequest { id = first.id, status = "approved" }).getStatusCode());
            Assert.Equal(before - 1, int.Parse(requests.getUnblockRequestSummary().unblockRequestSummary.pending));
            // When no pending requests remain, the list can come back null, so it is replaced by
            // an empty array before the check.
            Assert.DoesNotContain(requests.listAllUnblockRequests(pending, new requestRange()).unblockRequests ?? new responseUnblockRequest[0], u => u.id == first.id);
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
            // Requesting again with the returned id must give back the same integration, not a
            // second one.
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
            // pupil2 moved from child 2 to child 1, so the name shown becomes Anna.
            Assert.Equal("Anna", updated.userMaps.Single().childName);

            responseUserMap map = directory.listExternalUserMapping(integration).userMaps.Single();
            Assert.Equal(("pupil2", "1", "OU=Year2"), (map.name, map.childId, map.organisationUnit));
            // pupil1 was already deleted, so deleting it again fails.
            Assert.NotEqual("000", directory.deleteExternalUserMapping(integration, new[] { new requestUserMap { id = pupil1 } }).getStatusCode());
        }

        [Fact]
        public void ErrorsComeBackAsStatusCodes()
        {
            LogIn();
            ValtedorUtility.getInstance.setToken("expired");
            Assert.Equal("001", new ValtedorUser().listAllProfiles().getStatusCode());

            Assert.Equal("10002", new dataTransmission().sendData("user/listAllProfiles", null).status.code);

            // These URL changes are global. They are undone only because the constructor sets the
            // URL again before the next test.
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
            // Nothing listens on loopback port 1, so the connection is refused at once.
            new ValtedorInit().setServerUrl("http://127.0.0.1:1/api/");
            StatusResponse refused = new ValtedorUser().listAllProfiles();
            Assert.Equal("10003", refused.getStatusCode());
            // The wording comes from the network stack, so the test only looks for "refused" and
            // ignores case.
            Assert.Contains("refused", refused.getStatus(), StringComparison.OrdinalIgnoreCase);
        }
    }
}
