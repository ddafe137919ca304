// Stand-in for the product's web API (not the real service): starts WebApiServer on 127.0.0.1.
// dotnet run --project stubs/WebApiStandIn -- [port] [data file]
using System;
using System.IO;
using System.Threading;

namespace WebApiStandIn
{
    static class Program
    {
        static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8085;
            string data = args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "webapi-data.xml");
            using (WebApiServer server = new WebApiServer(port, data).Start())
            {
                Console.WriteLine("Web API stand-in at " + server.Url);
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
