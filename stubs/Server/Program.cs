// Stand-in for the game's web server (which cannot be had), used only on this machine.
// Usage: dotnet run --project stubs/Server -- [port (8765)] [dataFolder (./server-data)]
using System;
using System.Threading;

namespace TriglavServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            GameServer server = new GameServer(args.Length > 0 ? int.Parse(args[0]) : 8765, args.Length > 1 ? args[1] : "server-data");
            server.Start();
            Console.WriteLine("Triglav stand-in server on http://127.0.0.1:{0}/ with data in {1} (Ctrl+C stops)", server.Port, server.DataFolder);
            ManualResetEvent done = new ManualResetEvent(false);
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; done.Set(); };
            AppDomain.CurrentDomain.ProcessExit += (s, e) => done.Set();
            done.WaitOne();
            server.Stop();
        }
    }
}
