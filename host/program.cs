using System;
using UnityEngine;

/// <summary>
/// The start: runs the game and reads typed commands from stdin until they end or the game quits.
/// </summary>
public static class program
{
    public static void Main()
    {
        string prefs_file = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE");
        game.start(string.IsNullOrEmpty(prefs_file) ? "playerprefs.txt" : prefs_file);
        string line;
        while (!Engine.quit_requested && (line = Console.ReadLine()) != null)
        {
            string output = commands.run(line);
            if (output.Length > 0)
                Console.Write(output);
        }
        commands.flush();
        Engine.quit();
    }
}
