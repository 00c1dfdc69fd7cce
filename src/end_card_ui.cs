/*
 * Shows the end-of-game boards. When enabled, it frees the cursor, appends this player's score and
 * damage lines locally and sends them to the other players with buffered RPCs, so later viewers
 * still get them. Music volume follows AAA.music_vol every frame.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Photon.Pun;
using UnityEngine.UI;

public class end_card_ui : MonoBehaviourPunCallbacks
{

    public Text scoreboard;
    public Text damageboard;

    public AudioSource sound;

    void Awake()
    {
        
    }
    void Start()
    {
        if(!sound)
        {
            sound = GetComponent<AudioSource>();
        }

        sound.volume = AAA.music_vol;
    }

    // Update is called once per frame
    void Update()
    {
        sound.volume = AAA.music_vol;
    }

    private void OnEnable()
    {
        Cursor.lockState = CursorLockMode.None;
        // The int cast drops any fraction of the score, so 12.9 shows as 12.
        string this_player_score = AAA.username + " - " + ((int)AAA.SCORE).ToString() + "\n";
        photonView.RPC("add_score", RpcTarget.OthersBuffered, this_player_score);
        // Others get the line through OthersBuffered, so it is appended here directly and shows
        // once on this client.
        scoreboard.text += this_player_score;

        string this_player_dmg = AAA.username + " - " + AAA.DAMAGE.ToString() + "\n";
        photonView.RPC("add_dmg", RpcTarget.OthersBuffered, this_player_dmg);
        damageboard.text += this_player_dmg;
    }

    public void return_to_main_menu()
    {
        // Loads the "join room" scene by name, so that scene must be in the build list.
        SceneManager.LoadScene("join room");
    }

    [PunRPC]
    public void add_score(string line)
    {
        scoreboard.text += line;
    }
    [PunRPC]
    public void add_dmg(string line)
    {
        damageboard.text += line;
    }
}
