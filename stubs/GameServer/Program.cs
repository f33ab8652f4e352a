// The game server stand-in's start: `dotnet run --project stubs/GameServer -- --port 8080 [--config FILE] [--data FOLDER]`.
using System;
using System.IO;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static int Main(string[] pArgs)
        {
            int port = 8080;
            string config = Path.Combine(AppContext.BaseDirectory, "config.json");
            string data = "gameserverdata";
            for (int i = 0; i < pArgs.Length - 1; i++)
            {
                if (pArgs[i] == "--port") port = int.Parse(pArgs[i + 1]);
                if (pArgs[i] == "--config") config = pArgs[i + 1];
                if (pArgs[i] == "--data") data = pArgs[i + 1];
            }
            ManualResetEventSlim stopped = new ManualResetEventSlim();
            Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stopped.Set(); };
            using (Host.start(port, config, data))
            {
                Console.WriteLine("game server: http://127.0.0.1:" + port + "/ config " + Path.GetFullPath(config) + ", data " + Path.GetFullPath(data) + " (Ctrl+C stops)");
                stopped.Wait();
            }
            return 0;
        }
    }
}
