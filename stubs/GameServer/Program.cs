// Runs the game-server stand-in until Ctrl+C or SIGTERM. See ServerSettings for the options.
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace DDay.Server
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            ServerSettings settings;
            try
            {
                settings = ServerSettings.FromArguments(args);
            }
            catch (ArgumentException e)
            {
                Console.Error.WriteLine(e.Message);
                Console.Error.WriteLine(ServerSettings.Usage);
                return 2;
            }
            var stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                stop.Set();
            };
            using (PosixSignalRegistration.Create(PosixSignal.SIGTERM, context =>
            {
                context.Cancel = true;
                stop.Set();
            }))
            using (var host = new ServerHost(settings))
            {
                host.Start();
                stop.Wait();
            }
            return 0;
        }
    }
}
