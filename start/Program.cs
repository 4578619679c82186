using System;

/// <summary>
/// Starts the game at its menu and plays the commands read from standard input, one a line, until
/// the input ends or the game quits, then saves the PlayerPrefs.
/// </summary>
public static class Program
{
    public static void Main()
    {
        // The player's log keeps what went wrong; plain messages stay out of it.
        UnityEngine.Application.logMessageReceived += (message, stackTrace, type) =>
        {
            if (type != UnityEngine.LogType.Log) Console.Error.WriteLine(type + ": " + message);
        };
        var game = new Game();
        string line;
        while (!game.Quit && (line = Console.ReadLine()) != null)
            Console.Write(game.Run(line));
        // As the player does when the game ends.
        UnityEngine.PlayerPrefs.Save();
    }
}
