using Photon.Pun;
using UnityEngine;

/// <summary>
/// Starts a run of the game as the engine would: a clean world, the saved preferences, the assets and
/// scenes, then the main menu.
/// </summary>
public static class game
{
    public static void start(string prefs_file)
    {
        Engine.reset();
        PhotonNetwork.Disconnect();
        PlayerPrefs.load(prefs_file);
        prefabs.build_all();
        scenes.add_all();
        // One frame loads the menu, the next runs its Start.
        UnityEngine.SceneManagement.SceneManager.LoadScene("join room");
        Engine.step();
        Engine.step();
    }
}
