// Stand-in for the filter service (not the real one): serves the clients' pipes until it is stopped.
// dotnet run --project stubs/FilterServiceStandIn -- [--child-separator ::|,] [--data service-data.json]
using System;
using System.Threading;

namespace FilterServiceStandIn
{
    static class Program
    {
        static void Main(string[] args)
        {
            string separator = "::", data = null;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--child-separator")
                    separator = args[i + 1];
                else if (args[i] == "--data")
                    data = args[i + 1];
            }
            using (FilterService service = new FilterService(data, separator).Start())
            {
                Console.WriteLine("Filter service stand-in serving galbera_pipe and valtedor_pipe (child separator \"" + separator + "\")");
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
