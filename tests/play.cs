using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts a run of the game through the host, with its own preferences file, and types commands.
/// </summary>
public static class play
{
    public static string prefs;

    public static void start(bool keep_prefs = false)
    {
        if (!keep_prefs || prefs == null)
        {
            prefs = Path.Combine(Path.GetTempPath(), "tanks_prefs_" + Path.GetRandomFileName());
        }
        game.start(prefs);
    }

    public static string run(params string[] lines)
    {
        string output = "";
        foreach (string line in lines)
        {
            output += commands.run(line);
        }
        return output;
    }

    public static T find<T>() where T : Object
    {
        return Object.FindObjectOfType<T>();
    }
}
