/*
 * Main-menu actions, wired to UI buttons. Both online buttons set the static join_room.room_name,
 * save the typed username through AAA.write_data, hide their button for 5 seconds and hand over to
 * join_room.doeverything. The offline path skips the network and loads the game scene directly.
 * Other buttons open scenes, settings, credits or quit.
 */
using Photon.Pun;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class game_starter : MonoBehaviour
{
    public join_room joiner;
    public InputField name_input;
    public Button multiplayer_button;
    public Button sandbox_button;

    public GameObject go_credits;

    private void Start()
    {
        // Fills the name box from the stored username, so the saved name shows when the menu
        // opens.
        name_input.text = AAA.username;
    }

    public void startgame(string username)
    {
        join_room.room_name = "coop";
        AAA.username = name_input.text;
        AAA.write_data();
        multiplayer_button.gameObject.SetActive(false);
        // enable_button reactivates both online buttons, so either one pressed stays hidden for 5
        // seconds against repeat joins.
        Invoke("enable_button", 5f);
        joiner.doeverything();
    }
    public void sandbox(string username)
    { 
        join_room.room_name = "sandbox";
        AAA.username = name_input.text;
        AAA.write_data();
        sandbox_button.gameObject.SetActive(false);
        Invoke("enable_button", 5f);
        joiner.doeverything();
    }

    public void offline()
    {
        // Leaves any Photon connection first, so the scene loaded below runs in the offline
        // branches.
        if (PhotonNetwork.IsConnected)
            PhotonNetwork.Disconnect();

        AAA.username = name_input.text;
        AAA.write_data();
        SceneManager.LoadScene("SampleScene");
    }
    public void enable_button()
    {
        multiplayer_button.gameObject.SetActive(true);
        sandbox_button.gameObject.SetActive(true);
    }


    public void go_my_tanks()
    {
        SceneManager.LoadScene("my_tanks");
    }
    public void go_shop()
    {
        SceneManager.LoadScene("shop");
    }

    public void settings()
    {
        FindObjectOfType<settings_script>().esc_pressed();
    }

    public void quit()
    {
        Application.Quit();
    }

    public void credits()
    {
        go_credits.SetActive(true);
    }
}
