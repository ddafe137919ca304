// Stand-in for the filter service (not the real one): serves the clients' pipes until it is stopped.
// dotnet run --project stubs/FilterServiceStandIn -- [--child-separator ::|,] [--data service-data.json]
// Commands on its standard input, one a line:
//   push <user> settings|app_update|free_time_limit <child uuid>|clear_free_time_toasts   (010 notifier)
//   push005 <user> <code>;Name,value;...      e.g. push005 PC\kid 1024;Title,NewTask;Notification,Tidy up;   (005 notifier)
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
                Console.WriteLine("Filter service stand-in serving galbera_pipe, valtedor_pipe, synotec_pipe and talvodor_pipe (child separator \"" + separator + "\")");
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    try
                    {
                        if (words.Length >= 3 && words[0] == "push005")
                            service.Talvodor.Push(words[1], line.Substring(line.IndexOf(words[2], line.IndexOf(words[1]) + words[1].Length)));
                        else if (words.Length >= 3 && words[0] == "push")
                            service.SynoTec.Push(words[1], words[2], words.Length > 3 ? words[3] : null);
                        else if (words.Length > 0)
                            Console.WriteLine("unknown command: " + line);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("failed: " + e.Message);
                    }
                }
                // Without a console (standard input closed) it serves until it is stopped.
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
