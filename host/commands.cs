/*
 * Runs one typed line against the game and returns any text to print, which only show produces.
 * Key, mouse and scroll lines just queue input in the static fields. Any other line first calls
 * flush, which steps the engine once per frame of the longest queued input. Most lines then call
 * release for one empty frame before they act. Scene actions find their component by object name
 * or button label, then step one frame so the game reacts. Bad arguments are caught and reported
 * on stderr, and the read loop goes on.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Photon.Pun;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The typed commands. Input lines in a row (key, mouse, scroll) play together before the next other
/// line; what they hold is let go, in one frame with nothing held, before the next line that runs the game.
/// </summary>
public static class commands
{
    /// <summary>
    /// Queued keys, each with the number of frames it is held. Key lines add to this list, so one
    /// batch can hold several keys for different lengths.
    /// </summary>
    static readonly List<(KeyCode key, int frames)> keys = new List<(KeyCode, int)>();
    /// <summary>
    /// A later mouse line replaces the earlier move and its frame count. A later scroll line
    /// likewise replaces the earlier scroll.
    /// </summary>
    static Vector2 mouse_move;
    static int mouse_frames;
    static float scroll;
    /// <summary>
    /// Set after a flush that played at least one frame, and cleared when release sends the empty
    /// frame.
    /// </summary>
    static bool holding;

    public static string run(string line)
    {
        string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
            return "";
        // The trimmed line without its first word, inner spaces kept: "click Spawn tank" gives
        // "Spawn tank".
        string rest = words.Length > 1 ? line.Trim().Substring(words[0].Length).Trim() : "";
        try
        {
            switch (words[0])
            {
                case "key":
                    // Key names match without regard to case. A key line with no length holds for
                    // one frame.
                    keys.Add((Enum.Parse<KeyCode>(words[1], true), words.Length > 2 ? frames_of(words[2]) : 1));
                    return "";
                case "mouse":
                    mouse_move = new Vector2(number(words[1]), number(words[2]));
                    mouse_frames = words.Length > 3 ? frames_of(words[3]) : 1;
                    return "";
                case "scroll":
                    scroll = number(words[1]);
                    return "";
                case "wait":
                    flush();
                    release();
                    run_frames(frames_of(words[1]));
                    return "";
                case "show":
                    // show plays the queue but neither releases it nor steps a frame, so it
                    // reports the state right after the input.
                    flush();
                    return show();
            }
            // Every other line, known or not, plays the queue and lets it go before acting.
            flush();
            release();
            switch (words[0])
            {
                case "click":
                    Button b = find<Button>(rest);
                    // A missing or non-interactable button is reported and not clicked. The one
                    // frame below is still stepped.
                    if (b && b.interactable)
                        b.onClick.Invoke();
                    else
                        Console.Error.WriteLine(b ? "button is off: " + rest : "no button: " + rest);
                    break;
                case "slide":
                    // The value is the last word: "slide sfx_volume 0.3" sets sfx_volume to 0.3.
                    // With no space, at is -1, Substring throws, and the catch reports the line.
                    int at = rest.LastIndexOf(' ');
                    find<Slider>(rest.Substring(0, at)).value = number(rest.Substring(at + 1));
                    break;
                case "type":
                    // The word after type names the field, and the rest of the line becomes its
                    // text.
                    find<InputField>(words[1]).text = rest.Substring(words[1].Length).Trim();
                    break;
                case "join":
                    PhotonNetwork.add_player(rest);
                    break;
                case "leave":
                    PhotonNetwork.remove_player(rest);
                    break;
                default:
                    Console.Error.WriteLine("unknown command: " + line);
                    return "";
            }
            run_frames(1);
        }
        catch (Exception e) when (e is IndexOutOfRangeException || e is ArgumentException || e is FormatException || e is NullReferenceException)
        {
            Console.Error.WriteLine("cannot read: " + line);
        }
        return "";
    }

    static float number(string word) => float.Parse(word, CultureInfo.InvariantCulture);
    /// <summary>
    /// Converts seconds to frames at 60 per second: "0.5" gives 30, and "0.01" gives 1 (0.6
    /// rounded).
    /// </summary>
    static int frames_of(string seconds) => (int)Math.Round(number(seconds) * 60);

    static void run_frames(int n)
    {
        for (int i = 0; i < n && !Engine.quit_requested; i++)
            Engine.step();
    }

    // Plays the pending input lines together; what they hold stays held until released.
    public static void flush()
    {
        int n = mouse_frames;
        foreach ((KeyCode key, int frames) k in keys)
            n = Math.Max(n, k.frames);
        // A scroll with nothing else queued still needs one frame to be played.
        if (scroll != 0)
            n = Math.Max(n, 1);
        // Lets go of whatever an earlier batch still holds. This way, two batches separated only
        // by show get an empty frame between them.
        if (n > 0)
            release();
        // With "key w 1", "key space" and "mouse 5 0 0.5" queued, n is 60. Frame 0 holds w and
        // space and scrolls. Frames 0 to 29 move the mouse, and frames 1 to 59 hold only w.
        for (int i = 0; i < n && !Engine.quit_requested; i++)
        {
            List<KeyCode> held = new List<KeyCode>();
            foreach ((KeyCode key, int frames) k in keys)
            {
                if (i < k.frames)
                    held.Add(k.key);
            }
            Input.set_frame(held, i < mouse_frames ? mouse_move : new Vector2(0, 0), i == 0 ? scroll : 0);
            Engine.step();
        }
        holding |= n > 0;
        // The queue is emptied even when a quit cuts the loop short.
        keys.Clear();
        mouse_frames = 0;
        scroll = 0;
    }

    // One frame with nothing held, so the input of the last lines is let go.
    static void release()
    {
        if (!holding)
            return;
        holding = false;
        Input.set_frame(new KeyCode[0], new Vector2(0, 0), 0);
        run_frames(1);
    }

    // An active object of that name, or a button labelled so.
    static T find<T>(string name) where T : Component
    {
        // The first match wins, so two objects with the same name or label give whichever the
        // search meets first.
        foreach (T c in UnityEngine.Object.FindObjectsOfType<T>())
        {
            // Label matching applies only to buttons: a Button whose child Text reads "Spawn tank"
            // is found by that text.
            if (c.name == name || (c is Button && c.GetComponentInChildren<Text>()?.text == name))
                return c;
        }
        return null;
    }

    public static string show()
    {
        StringBuilder s = new StringBuilder();
        s.Append("scene: " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name + "\n");
        foreach (Component c in UnityEngine.Object.FindObjectsOfType<Component>())
        {
            // Multi-line text is printed on one line: lines a and b with a trailing newline come
            // out as "a | b".
            if (c is Text t && t.enabled)
                s.Append("text " + t.name + ": " + t.text.TrimEnd('\n').Replace("\n", " | ") + "\n");
            if (c is InputField f && f.enabled)
                s.Append("input " + f.name + ": " + f.text + "\n");
            if (c is Button b && b.enabled)
                s.Append("button " + b.name + (b.interactable ? "" : " (off)") + "\n");
        }
        Camera cam = Camera.main;
        s.Append("camera: " + (cam ? cam.transform.position.ToString() : "-") + "\n");
        foreach (tank_stats tank in UnityEngine.Object.FindObjectsOfType<tank_stats>())
        {
            string driver = string.IsNullOrEmpty(tank.DRIVER_USERNAME) ? "-" : tank.DRIVER_USERNAME;
            // hp is cast to int, so 37.8 prints as 37. An empty driver name prints as "-".
            s.Append("tank " + tank.TANK_NAME + " at " + tank.transform.position + " hp " + (int)tank.hp_counter.hp + " driver " + driver + "\n");
        }
        return s.ToString();
    }
}
