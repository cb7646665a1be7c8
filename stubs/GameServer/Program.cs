// Stands in for the game server: starts GameServerHost and runs until killed or stdin closes.
using System;

namespace GameServer
{
    static class Program
    {
        static void Main(string[] args)
        {
            int port = 8930;
            if (int.TryParse(Environment.GetEnvironmentVariable("GAME_SERVER_PORT"), out var env)) port = env;
            int i = Array.IndexOf(args, "--port");
            if (i >= 0 && i + 1 < args.Length) port = int.Parse(args[i + 1]);
            var host = GameServerHost.Start(port);
            // A new player's first tutorial step (10 starts the tutorial battle; 500 is past it).
            if (int.TryParse(Environment.GetEnvironmentVariable("GAME_NEW_PLAYER_GUIDE"), out var guide)) host.World.NewPlayerGuide = guide;
            Console.WriteLine("game server stand-in on " + host.World.Url);
            while (Console.In.ReadLine() != null) { }
            host.Stop();
        }
    }
}
