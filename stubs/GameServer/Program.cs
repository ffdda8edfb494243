// Stands in for the game's login server and game server (not a rebuild of them): a console program on 127.0.0.1
// that speaks the client's wire format, keeps a small player state in memory and answers what the client asks.
// Port: --port N, else env GAMESERVER_PORT, else 4501. --state FILE keeps the players across runs. msg_format: the repository's Resources/ (or GAMESERVER_RESOURCES).
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace GameServer
{
    static class Program
    {
        static int Main(string[] args)
        {
            int port = int.Parse(Environment.GetEnvironmentVariable("GAMESERVER_PORT") ?? "4501");
            int httpPort = int.Parse(Environment.GetEnvironmentVariable("GAMESERVER_HTTP_PORT") ?? "4502");
            string state = null;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--port" && i + 1 < args.Length)
                {
                    port = int.Parse(args[++i]);
                }
                else if (args[i] == "--state" && i + 1 < args.Length)
                {
                    state = args[++i];
                }
                else if (args[i] == "--http-port" && i + 1 < args.Length)
                {
                    httpPort = int.Parse(args[++i]);
                }
                else
                {
                    Console.Error.WriteLine("usage: GameServer [--port N] [--state FILE] [--http-port N]");
                    return 2;
                }
            }
            Server server = new Server(state);
            server.Start(port);
            HttpSide http = new HttpSide(server);
            http.Start(httpPort);
            Console.WriteLine("game server stand-in on 127.0.0.1:" + server.Port + ", http " + httpPort);
            ManualResetEvent stop = new ManualResetEvent(false);
            using (PosixSignalRegistration term = PosixSignalRegistration.Create(PosixSignal.SIGTERM, c => { c.Cancel = true; stop.Set(); }))
            using (PosixSignalRegistration interrupt = PosixSignalRegistration.Create(PosixSignal.SIGINT, c => { c.Cancel = true; stop.Set(); }))
                stop.WaitOne();
            http.Stop();
            server.Stop();
            return 0;
        }
    }
}
