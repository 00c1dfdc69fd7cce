/*
 * Holds game-wide state in static fields. Awake resets the per-match flags and score, then
 * read_data loads settings and progress from PlayerPrefs so other scripts can read them.
 * write_data saves them back, and OnApplicationQuit calls it on exit. The owned tank list is
 * stored as a single comma-terminated string and split back into a list on load. Update pushes the
 * master volume to the audio listener every frame.
 */
using System.Collections.Generic;
using UnityEngine;

public class AAA : MonoBehaviour
{
    public static bool GAMEOVER;
    public static bool LOST;
    public static float SCORE;
    public static int DAMAGE;
    public static bool playing;
    //setting stuff:
    public static float master_vol;
    public static float music_vol;
    public static float sfx_vol;
    public static float mouse_sens;
    //overall variables:
    public static string username;
    public static List<string> owned_tanks;
    public static string compressed_owned_tanks;
    public static int coins;
    public static float time_til_coin;

    public static int level;
    public static int coin_message;

    void Awake()
    {
        GAMEOVER = false;
        LOST = false;
        SCORE = 0;
        DAMAGE = 0;
        playing = false;
        // Time.timeScale is static and persists across scene loads, so it is set back to normal
        // speed here.
        Time.timeScale = 1;
        read_data();
    }

    // Start is called before the first frame update
    void Start()
    {
        playing = false;
        // Only the scene named "SampleScene" counts as active play; every other scene leaves
        // playing false.
        if(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "SampleScene")
        {
            playing = true;
        }
    }

    // Update is called once per frame
    void Update()
    {
        AudioListener.volume = master_vol;
    }

    public static void write_data()
    {
        PlayerPrefs.SetFloat("master_vol", master_vol);
        PlayerPrefs.SetFloat("music_vol", music_vol);
        PlayerPrefs.SetFloat("sfx_vol", sfx_vol);
        PlayerPrefs.SetFloat("mouse_sens", mouse_sens);
        PlayerPrefs.SetString("username", username);
        // A comma follows every entry, so ["a","b"] becomes "a,b," and an empty list becomes an
        // empty string; read_data depends on that trailing comma.
        compressed_owned_tanks = "";
        for(int i = 0; i < owned_tanks.Count; i++)
        {
            compressed_owned_tanks += owned_tanks[i];
            compressed_owned_tanks += ",";
        }
        PlayerPrefs.SetString("compressed_owned_tanks", compressed_owned_tanks);
        PlayerPrefs.SetInt("coins", coins);
        PlayerPrefs.SetFloat("time_til_coin", time_til_coin);
        PlayerPrefs.SetInt("level", level);
        PlayerPrefs.SetInt("coin_message", coin_message);
        PlayerPrefs.Save();
    }

    public static void read_data()
    {
        master_vol = PlayerPrefs.GetFloat("master_vol", 1);
        music_vol = PlayerPrefs.GetFloat("music_vol", 1);
        sfx_vol = PlayerPrefs.GetFloat("sfx_vol", 1);
        mouse_sens = PlayerPrefs.GetFloat("mouse_sens", 2);
        // A stored sensitivity of zero is treated as unset and replaced by the default of 2.
        if (mouse_sens == 0)
            mouse_sens = 2;
        username = PlayerPrefs.GetString("username", "");
        compressed_owned_tanks = PlayerPrefs.GetString("compressed_owned_tanks", "");
        owned_tanks = new List<string>();
        // Removes one entry per comma: "a,b," yields "a", then "b", then the string is emptied.
        // Text after the last comma is dropped, and an empty stored string gives an empty list.
        while (compressed_owned_tanks.Contains(','))
        {
            int this_comma_index = compressed_owned_tanks.IndexOf(',');
            owned_tanks.Add(compressed_owned_tanks.Substring(0, this_comma_index));
            // When the comma is the last character nothing remains, so the string is cleared and
            // the loop ends.
            if (compressed_owned_tanks.Length-this_comma_index <= 1)
            {
                compressed_owned_tanks = "";
            }
            else
            {
                compressed_owned_tanks = compressed_owned_tanks.Substring(this_comma_index + 1);
            }
        }
        coins = PlayerPrefs.GetInt("coins", 0);
        time_til_coin = PlayerPrefs.GetFloat("time_til_coin", 420);
        level = PlayerPrefs.GetInt("level", 0);
        coin_message = PlayerPrefs.GetInt("coin_message", 0);
    }

    private void OnApplicationQuit()
    {
        // Settings and progress are saved here on quit, or wherever write_data is called directly.
        write_data();
    }
}
