using System;
using System.IO.Pipes;
using System.Text;
using System.Threading.Tasks;
using FilterServiceStandIn;
using Xunit;

namespace Suite.Tests
{
    /// <summary>
    /// The filter-service stand-in, serving all its pipes from one state; its pipe names are
    /// fixed, so every test that talks to it runs in this one collection.
    /// </summary>
    public sealed class FilterServiceFixture : IDisposable
    {
        public FilterService Service = new FilterService().Start();

        public void Restart()
        {
            Service.Dispose();
            Service = new FilterService().Start();
        }

        public void Dispose() => Service.Dispose();

        /// <summary>
        /// While the stand-in is stopped: serves one request on the pipe in its place, reading it,
        /// sending the given reply and closing, and gives what the client's request returned.
        /// </summary>
        public static T AnswerOnce<T>(string pipeName, string reply, Func<T> request)
        {
            using var service = new NamedPipeServerStream(pipeName, PipeDirection.InOut, NamedPipeServerStream.MaxAllowedServerInstances, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
            Task<T> result = Task.Run(request);
            service.WaitForConnection();
            service.Read(new byte[4096], 0, 4096);
            service.Write(Encoding.ASCII.GetBytes(reply));
            service.Disconnect();
            Assert.True(result.Wait(10000));
            return result.Result;
        }

        /// <summary>
        /// Sends one message to a program's push pipe, as the service pushes, closes, and gives
        /// what the program's receive returned.
        /// </summary>
        public static T PushOnce<T>(string pipeName, string message, Func<T> receive)
        {
            Task<T> result = Task.Run(receive);
            using (var sender = new NamedPipeClientStream(".", pipeName, PipeDirection.InOut))
            {
                sender.Connect(10000);
                sender.Write(Encoding.ASCII.GetBytes(message));
            }
            Assert.True(result.Wait(10000));
            return result.Result;
        }
    }

    [CollectionDefinition("filter service")]
    public class FilterServiceCollection : ICollectionFixture<FilterServiceFixture> { }
}
