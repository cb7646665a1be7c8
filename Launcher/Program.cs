// The launcher: starts the game against the server stand-in on GAME_SERVER_PORT (default 8930) and plays it from typed commands.
using System;
using UnityEngine;

public static class Program
{
    public static int Main()
    {
        int port;
        if (!int.TryParse(Environment.GetEnvironmentVariable("GAME_SERVER_PORT"), out port)) port = 8930;
        Launch.Start(port);
        string line;
        while (!Commands.QuitRequested && !Application.QuitRequested && (line = Console.ReadLine()) != null)
            Commands.Run(line);
        return 0;
    }
}
