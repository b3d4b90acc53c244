// The start: loads the SplashScreen scene and reads the player's commands from standard input,
// one a line, until the input ends or the game quits.
using System;
using StandIn;

public static class Program
{
    public static void Main()
    {
        Session session = new Session();
        string line;
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
            session.Run(line);
        Engine.SendMessageToAll("OnApplicationQuit");
    }
}
