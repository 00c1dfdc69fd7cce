/*
 * Checks the menu scenes by typing into the running game through play: offline play, credits,
 * settings, the coin reward, the my_tanks and shop pages, the menu music, quitting, and the menu's
 * camera and turret motion. Several tests start a second run with keep_prefs, so the new run reads
 * the preferences file the first run wrote, and that is how saving is checked. The quit test
 * instead runs program.Main with standard input and the PLAYERPREFS_FILE variable set, and
 * restores both afterwards.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class menu_tests
{
    /// <summary>
    /// Name of the scene now active, used to see where a click led.
    /// </summary>
    static string scene()
    {
        return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
    }

    [Fact]
    public void offline_play_starts_the_match_and_saves_the_name()
    {
        play.start();
        play.run("wait 0.1", "type name Ann", "click offline", "wait 0.1");
        Assert.Equal("SampleScene", scene());
        // keep_prefs reuses the previous preferences file, so the name typed earlier must be read
        // back into the name input.
        play.start(keep_prefs: true);
        Assert.Contains("input name: Ann", play.run("wait 0.1", "show"));
    }

    [Fact]
    public void credits_open_and_go_back()
    {
        play.start();
        Assert.DoesNotContain("button credits_back", play.run("wait 0.1", "show"));
        Assert.Contains("button credits_back", play.run("click credits", "show"));
        Assert.DoesNotContain("button credits_back", play.run("click credits_back", "show"));
    }

    [Fact]
    public void settings_change_the_sensitivity_and_volumes_and_are_saved_on_close()
    {
        play.start();
        // The sensitivity shows 2.0 (default) until the slider sets it, and the 3.5 line ends
        // without the default mark.
        Assert.Contains("text current_sens: 2.0 (default)", play.run("wait 0.1", "click settings", "show"));
        Assert.Contains("text current_sens: 3.5\n", play.run("slide sensitivity 3.5", "show"));
        // Clicking settings a second time closes the panel, and the master volume must already
        // have reached AudioListener.
        play.run("slide master_volume 0.3", "slide sfx_volume 0.6", "click settings", "wait 0.1");
        Assert.Equal(0.3f, AudioListener.volume);

        play.start(keep_prefs: true);
        Assert.Contains("text current_sens: 3.5\n", play.run("wait 0.1", "click settings", "show"));
        Assert.Equal((0.3f, 0.6f), (AAA.master_vol, AAA.sfx_vol));
    }

    [Fact]
    public void a_coin_comes_when_the_play_time_runs_out_and_its_message_shows_once()
    {
        play.start();
        play.run("click offline", "wait 0.5");
        int coins = AAA.coins;
        int level = AAA.level;
        // Setting the remaining coin time to 0.2 s makes the coin arrive within the next half
        // second, which adds one coin and one level.
        AAA.time_til_coin = 0.2f;
        play.run("wait 0.5");
        Assert.Equal((coins + 1, level + 1), (AAA.coins, AAA.level));

        // The coin message appears back on the menu at anchored y 100, and coin_message returns to
        // 0, so 4.5 s later the message is gone and does not come again.
        Assert.Contains("text message(Clone): You received a coin!", play.run("key Escape", "click home", "wait 2", "show"));
        Assert.Equal(100, play.find<single_message>().rect.anchoredPosition.y);
        Assert.Equal(0, AAA.coin_message);
        Assert.DoesNotContain("You received a coin!", play.run("wait 4.5", "show"));
    }

    [Fact]
    public void my_tanks_and_shop_lead_back_to_the_menu()
    {
        // Each page gets its own fresh run, and Escape then home must lead to the join room scene.
        foreach (string page in new[] { "my_tanks", "shop" })
        {
            play.start();
            play.run("wait 0.1", "click " + page, "wait 0.1");
            Assert.Equal(page, scene());
            play.run("key Escape", "click home", "wait 0.1");
            Assert.Equal("join room", scene());
        }
    }

    [Fact]
    public void menu_music_is_kept_across_menu_scenes_and_stops_in_the_match()
    {
        play.start();
        play.run("wait 0.1");
        music_script music = play.find<music_script>();
        play.run("click my_tanks", "wait 0.1", "key Escape", "click home", "wait 0.1");
        // Only the original music object remains after going to my_tanks and back, and the music
        // slider sets that object's volume.
        Assert.Equal(new[] { music }, UnityEngine.Object.FindObjectsOfType<music_script>());
        play.run("click settings", "slide music_volume 0.2", "wait 0.1");
        Assert.Equal(0.2f, music.sound.volume);
        play.run("click offline", "wait 0.1");
        // Assert.False on a Unity object passes once the object is destroyed, so entering the
        // match must remove the music.
        Assert.False(music);
    }

    [Fact]
    public void quit_ends_the_program_with_the_data_saved()
    {
        play.start();
        play.run("wait 0.1", "click quit");
        Assert.True(Engine.quit_requested);

        // A fresh temporary file named through PLAYERPREFS_FILE receives the prefs written when
        // quitting from the settings panel, and stdin feeds the commands to program.Main.
        string prefs = Path.Combine(Path.GetTempPath(), "tanks_prefs_" + Path.GetRandomFileName());
        TextReader stdin = Console.In;
        Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", prefs);
        Console.SetIn(new StringReader("wait 0.1\nclick settings\nslide sensitivity 4\nclick settings_quit\nwait 5\n"));
        try
        {
            // The finally block puts the environment variable and stdin back even if Main throws,
            // so later tests are not fed these commands.
            program.Main();
        }
        finally
        {
            Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", null);
            Console.SetIn(stdin);
        }
        // Reading the file back must give the sensitivity of 4 that was set just before quitting.
        PlayerPrefs.load(prefs);
        Assert.Equal(4, PlayerPrefs.GetFloat("mouse_sens", 0));
    }

    [Fact]
    public void the_menu_camera_sways_and_the_turret_sweeps_between_its_angles()
    {
        play.start();
        play.run("wait 5");
        mainmen_cam cam = play.find<mainmen_cam>();
        // about five seconds in: sin(5 / 15) * 5 degrees
        Assert.Equal(1.64f, cam.transform.eulerAngles.y, 1);

        mainmen_turret turret = play.find<mainmen_turret>();
        bool reached_far = false, back_home = false;
        // Polls every 0.25 s, up to 150 times (37.5 s). The turret must first reach 22.7 degrees
        // and then return to 360 - 52.52 = 307.48, which is its local yaw written as a positive
        // angle.
        for (int i = 0; i < 150 && !back_home; i++)
        {
            play.run("wait 0.25");
            float y = turret.transform.localEulerAngles.y;
            reached_far |= Mathf.Abs(y - 22.7f) < 0.01f;
            back_home = reached_far && Mathf.Abs(y - (360 - 52.52f)) < 0.01f;
        }
        Assert.True(back_home);
    }
}
