// Stand-in for the maker's update server: serves the update information of a file on this machine until Ctrl+C.
using System;
using System.Globalization;
using System.Threading;

namespace UpdateServerStandIn
{
    /// <summary>
    /// dotnet run --project stubs/UpdateServer -- FILE [--port N]: answers the program's update checks with the update
    /// information XML of FILE (read at each request) until Ctrl+C.
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            string file = null;
            var port = 0;
            for (var i = 0; i < args.Length; i++)
            {
                if (args[i] == "--port" && i + 1 < args.Length)
                {
                    port = int.Parse(args[++i], CultureInfo.InvariantCulture);
                }
                else
                {
                    file = args[i];
                }
            }

            if (file == null)
            {
                Console.Error.WriteLine("usage: UpdateServer FILE [--port N]");
                return 2;
            }

            DeviceStandIn.StandInNetwork.Log = message => Console.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff", CultureInfo.InvariantCulture) + " " + message);
            var stopped = new ManualResetEventSlim();
            using (var server = UpdateServer.Start(file, port))
            {
                Console.WriteLine("Update information: {0}", server.UpdateInfoFile);
                Console.WriteLine("UpdateServerAddress setting: {0}", server.UpdateServerAddress);
                Console.WriteLine("Ctrl+C stops.");
                Console.CancelKeyPress += (sender, e) =>
                {
                    e.Cancel = true;
                    stopped.Set();
                };
                AppDomain.CurrentDomain.ProcessExit += (sender, e) => stopped.Set();
                stopped.Wait();
            }

            return 0;
        }
    }
}
