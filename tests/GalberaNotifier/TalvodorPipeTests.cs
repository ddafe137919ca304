extern alias GalberaNotifier005;

using System;
using System.IO;
using System.IO.Pipes;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using GalberaNotifier005::SynoTec;
using Xunit;

namespace Suite.Tests.GalberaNotifier
{
    /// <summary>The 005 notifier's Service, Pipe and commands against the stand-in's talvodor_pipe and its pushes.</summary>
    [Collection("filter service")]
    public class TalvodorPipeTests
    {
        readonly FilterServiceFixture standIn;
        static readonly NamedPipeServerStream pushPipe = new NamedPipeServerStream("tester_galbera_pipe", PipeDirection.InOut);

        /// <summary>
        /// Pipe's constructor names its server pipe after the Windows account, which Linux has not;
        /// the notifier's Service is given the same pipes for the user "tester", its client pipe
        /// new for each test.
        /// </summary>
        public TalvodorPipeTests(FilterServiceFixture standIn)
        {
            this.standIn = standIn;
            Pipe pipe = (Pipe)RuntimeHelpers.GetUninitializedObject(typeof(Pipe));
            typeof(Pipe).GetField("pServer", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(pipe, pushPipe);
            typeof(Pipe).GetField("pClient", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(pipe, new NamedPipeClientStream(".", "talvodor_pipe", PipeDirection.InOut, PipeOptions.None));
            typeof(Service).GetField("mPipe", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(Service.Instance, pipe);
        }

        static string Enable()
        {
            EnableNotifierCommand enable = new EnableNotifierCommand();
            enable.setArgument("User", "PC\\kid");
            enable.setArgument("PipeName", "tester_galbera_pipe");
            return Service.Instance.SendCommand(enable);
        }

        Command Pushed(string command)
        {
            Task<Command> received = Task.Run(() => Service.Instance.GetNotificationCommand());
            standIn.Service.Talvodor.Push("tester", command);
            Assert.True(received.Wait(10000));
            return received.Result;
        }

        [Fact]
        public void EnableReplyIsTheFilterStateOfTheAccount()
        {
            var state = standIn.Service.State;
            state.Registered = null;
            Assert.Equal("FilterDisabled", Enable());
            state.Registered = state.Accounts[0];
            state.UserMap.Remove("S-1-5-21-1000-1001");
            Assert.Equal("ChildProfileNotExist", Enable());
            state.UserMap["S-1-5-21-1000-1001"] = "102";
            Assert.Equal("Ben", Enable());
        }

        [Fact]
        public void PushedShowNotificationIsReadBackWithItsArguments()
        {
            Command command = Pushed("1024;Title,Happiness Question Alert;Notification,tok::c1::Ben::q1::Did I read, today?::900;");
            Assert.IsType<ShowNotificationCommand>(command);
            Assert.Equal(("Happiness Question Alert", "tok::c1::Ben::q1::Did I read, today?::900"), (command.getArgumentForIndex("Title"), command.getArgumentForIndex("Notification")));
        }

        /// <summary>A click on the happiness question's toast starts HappinessQuestion.exe beside the notifier with the notification.</summary>
        [Fact]
        public void ToastClickOnHappinessQuestionStartsHappinessQuestion()
        {
            string exe = Path.Combine(AppContext.BaseDirectory, "HappinessQuestion.exe"), started = exe + ".args";
            File.WriteAllText(exe, "#!/bin/sh\nprintf '%s' \"$*\" > \"" + started + ".tmp\" && mv \"" + started + ".tmp\" \"" + started + "\"\n");
            File.SetUnixFileMode(exe, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
            try
            {
                var command = Assert.IsType<ShowNotificationCommand>(Pushed("1024;Title,Happiness Question Alert;Notification,tok::c1::Ben::q1::Did I read?::900;"));
                command.toastClicked(GalberaNotifier005::BelroDor.Win10.NotificationType.HappinessQuestion);
                Assert.True(SpinWait.SpinUntil(() => File.Exists(started), 10000));
                Assert.Equal("tok::c1::Ben::q1::Did I read?::900", File.ReadAllText(started));
            }
            finally
            {
                File.Delete(exe);
                File.Delete(started);
            }
        }

        /// <summary>A push whose sender closes before its declared size is no command, not an endless read.</summary>
        [Fact]
        public void CutOffPushIsNoCommand()
        {
            Assert.Null(FilterServiceFixture.PushOnce("tester_galbera_pipe", "100\r\n1024;Title,", Service.Instance.GetNotificationCommand));
        }

        /// <summary>A reply that the service cuts off before its declared size is no reply, not an endless read.</summary>
        [Fact]
        public void CutOffReplyIsNoReply()
        {
            standIn.Service.Dispose();
            try
            {
                Assert.Null(FilterServiceFixture.AnswerOnce("talvodor_pipe", "100\r\nBen", Enable));
            }
            finally
            {
                standIn.Restart();
            }
        }

        [Fact]
        public void UnknownCodeIsNoCommand()
        {
            Assert.Null(Pushed("999;Title,Nothing;"));
        }
    }
}
