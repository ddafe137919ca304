extern alias SynoTec010;

using System;
using System.IO.Pipes;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Threading.Tasks;
using SynoTec010::BelroDor.Models;
using SynoTec010::SynoTec;
using Xunit;

namespace Suite.Tests.SynoTec
{
    /// <summary>The 010 notifier's Service and Pipe against the stand-in's synotec_pipe and its pushes.</summary>
    [Collection("filter service")]
    public class SynoTecPipeTests
    {
        readonly FilterServiceFixture standIn;
        /// <summary>
        /// Lazy installs the push pipe once for the whole class, and only when a test first needs
        /// it, so no second "tester_pipe" server is made.
        /// </summary>
        static readonly Lazy<bool> listening = new Lazy<bool>(Listen);

        public SynoTecPipeTests(FilterServiceFixture standIn) => this.standIn = standIn;

        /// <summary>
        /// Pipe's constructor names the push pipe after the Windows account, which Linux has not;
        /// the notifier's Service is given the same server pipe for the user "tester".
        /// </summary>
        static bool Listen()
        {
            // This skips Pipe's constructor, as in the 005 tests.
            Pipe pipe = (Pipe)RuntimeHelpers.GetUninitializedObject(typeof(Pipe));
            typeof(Pipe).GetField("pServer", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(pipe, new NamedPipeServerStream("tester_pipe", PipeDirection.InOut));
            typeof(Service).GetField("mPipe", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(Service.Instance, pipe);
            return true;
        }

        Notification Pushed(string kind, string childUuid = null)
        {
            // Reading Value installs the server pipe before the receive starts.
            Assert.True(listening.Value);
            Task<Notification> received = Task.Run(() => Service.Instance.GetNotificationCommand());
            standIn.Service.SynoTec.Push("tester", kind, childUuid);
            Assert.True(received.Wait(10000));
            return received.Result;
        }

        [Fact]
        public void InitReplyGivesTheSettingsOfTheAccountsChild()
        {
            var state = standIn.Service.State;
            state.Registered = state.Accounts[0];
            state.UserMap["S-1-5-21-1000-1001"] = "101";
            // Requests are prefixed with their length and CRLF; this one is 47 characters, so the
            // request sent is "47\r\n768;HOST\tester;...".
            string init = "768;HOST\\tester;tester_pipe;S-1-5-21-1000-1001;";
            // The Service's own JsonOptions are used so that property names match the ones it
            // reads.
            Notification notification = JsonSerializer.Deserialize<Notification>(Service.Instance.SendCommand(init.Length + "\r\n" + init), Service.Instance.JsonOptions);
            Assert.Equal((true, "101", "Anna"), (notification.SettingsNotification.Authenticated, notification.SettingsNotification.ChildUuid, notification.SettingsNotification.ChildName));
            Assert.Equal("tester_pipe", state.NotifierPipes["tester"]);
        }

        /// <summary>With download links longer than one read of the pipe, the reply still comes whole.</summary>
        [Fact]
        public void UpdateCheckGivesTheServicesVersions()
        {
            var info = standIn.Service.State.UpdateInfo;
            string links = info.DownloadUrl;
            // 40 comma-joined copies make the reply longer than one pipe read, and the finally
            // restores the shared state.
            info.DownloadUrl = string.Join(",", System.Linq.Enumerable.Repeat(links, 40));
            try
            {
                CheckForUpdatesResponse update = Service.Instance.CheckForUpdates();
                Assert.Equal(("4.1.526", "4.2.0"), (update.UpdateInfo.CurrentVersion, update.UpdateInfo.LatestVersion));
                Assert.Equal(info.DownloadUrl, update.UpdateInfo.DownloadUrl);
            }
            finally
            {
                info.DownloadUrl = links;
            }
        }

        /// <summary>The request the free-time toast's button sends, as App builds it.</summary>
        [Fact]
        public void GraceRequestReachesTheService()
        {
            // The empty notes value is still sent as "notes,"; the length prefix is 27.
            string data = "1024;grace_time,900;notes,;";
            Assert.NotNull(Service.Instance.SendCommand(data.Length + "\r\n" + data));
            Assert.Contains(900, standIn.Service.State.GraceRequests);
        }

        [Fact]
        public void EachPushKindIsReceivedAndRead()
        {
            // 2 must read back as ParentModeEnabled, and the value is reset to 0 because the state
            // is shared.
            standIn.Service.State.ParentModeType = 2;
            try
            {
                Assert.True(Pushed("settings").SettingsNotification.ParentModeEnabled);
            }
            finally
            {
                standIn.Service.State.ParentModeType = 0;
            }
            Assert.IsType<AppUpdatePushNotification>(Pushed("app_update").PushNotification);
            // The child uuid given to the push comes back unchanged.
            Assert.Equal("102", Assert.IsType<FreeTimeLimitPushNotification>(Pushed("free_time_limit", "102").PushNotification).ChildUuid);
            Assert.IsType<ClearFreeTimeToastsPushNotification>(Pushed("clear_free_time_toasts").PushNotification);
        }

        [Fact]
        public void UnknownPushKindIsNoNotification()
        {
            // An unknown kind yields null rather than an exception.
            Assert.Null(Pushed("screen_time_report"));
        }

        /// <summary>A push or a reply cut off before its declared size is nothing read, not an endless read.</summary>
        [Fact]
        public void CutOffMessagesAreNotRead()
        {
            // This installs the server pipe if no earlier test has, so that PushOnce has something
            // to connect to.
            Assert.True(listening.Value);
            Assert.Null(FilterServiceFixture.PushOnce("tester_pipe", "100\r\n{\"settings", Service.Instance.GetNotificationCommand));

            standIn.Service.Dispose();
            try
            {
                Assert.Null(FilterServiceFixture.AnswerOnce("synotec_pipe", "100\r\n{\"status", () => Service.Instance.SendCommand("270;{}")));
            }
            finally
            {
                standIn.Restart();
            }
        }

        /// <summary>The notifier's requests wait for the service; they go through once it is there.</summary>
        [Fact]
        public void RequestWaitsForAnAbsentService()
        {
            standIn.Service.Dispose();
            Task<CheckForUpdatesResponse> update = Task.Run(() => Service.Instance.CheckForUpdates());
            try
            {
                // While nothing serves the pipe, the request is still waiting after one second.
                Assert.False(update.Wait(1000));
            }
            finally
            {
                standIn.Restart();
            }
            Assert.True(update.Wait(10000));
            Assert.Equal("4.2.0", update.Result.UpdateInfo.LatestVersion);
        }
    }
}
