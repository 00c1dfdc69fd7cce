/*
 * Saves the settings through AAA.write_data, reloads the run's prefs file with PlayerPrefs.load
 * and reads it back with AAA.read_data, checking that the values come back unchanged.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class saved_data_tests
{
    [Fact]
    public void write_then_read_gives_back_the_settings_name_and_tanks()
    {
        play.start();
        AAA.master_vol = 0.25f;
        AAA.music_vol = 0.5f;
        AAA.sfx_vol = 0.75f;
        AAA.mouse_sens = 3;
        AAA.username = "Ann";
        AAA.owned_tanks = new List<string> { "a", "b" };
        AAA.write_data();
        // Owned tanks are saved as one string, with each name followed by a comma.
        Assert.Equal("a,b,", PlayerPrefs.GetString("compressed_owned_tanks", ""));

        // a new run reads the file back
        AAA.username = "";
        AAA.owned_tanks = new List<string>();
        PlayerPrefs.load(play.prefs);
        AAA.read_data();
        Assert.Equal((0.25f, 0.5f, 0.75f, 3f), (AAA.master_vol, AAA.music_vol, AAA.sfx_vol, AAA.mouse_sens));
        Assert.Equal("Ann", AAA.username);
        Assert.Equal(new List<string> { "a", "b" }, AAA.owned_tanks);
    }

    [Fact]
    public void a_saved_sensitivity_of_zero_reads_back_as_two()
    {
        play.start();
        AAA.owned_tanks = new List<string>();
        // A saved sensitivity of 0 is read back as 2, the value the settings panel shows as its
        // default.
        AAA.mouse_sens = 0;
        AAA.write_data();
        PlayerPrefs.load(play.prefs);
        AAA.read_data();
        Assert.Equal(2, AAA.mouse_sens);
    }
}
