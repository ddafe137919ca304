// Stand-in for the filter service (not the real one): serves one named pipe, any number of
// clients at once, each connection handled by the given function until the client goes away.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Threading;
using System.Threading.Tasks;

namespace FilterServiceStandIn
{
    public class PipeServer : IDisposable
    {
        readonly string name;
        readonly Action<Stream> serve;
        readonly CancellationTokenSource stop = new CancellationTokenSource();
        readonly List<Stream> open = new List<Stream>();

        public PipeServer(string name, Action<Stream> serve)
        {
            this.name = name;
            this.serve = serve;
            Task.Run(Accept);
        }

        async Task Accept()
        {
            while (!stop.IsCancellationRequested)
            {
                NamedPipeServerStream pipe = new NamedPipeServerStream(name, PipeDirection.InOut, NamedPipeServerStream.MaxAllowedServerInstances, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
                lock (open)
                    open.Add(pipe);
                try
                {
                    await pipe.WaitForConnectionAsync(stop.Token);
                }
                catch (Exception)
                {
                    pipe.Dispose();
                    return;
                }
                _ = Task.Run(() =>
                {
                    try { serve(pipe); }
                    catch (Exception) { }
                    finally
                    {
                        pipe.Dispose();
                        lock (open)
                            open.Remove(pipe);
                    }
                });
            }
        }

        public void Dispose()
        {
            stop.Cancel();
            lock (open)
                foreach (Stream pipe in open)
                    pipe.Dispose();
        }

        /// <summary>Reads exactly count bytes; null when the client closed the pipe first.</summary>
        public static byte[] ReadExactly(Stream pipe, int count)
        {
            byte[] data = new byte[count];
            try { pipe.ReadExactly(data, 0, count); }
            catch (EndOfStreamException) { return null; }
            return data;
        }
    }
}
