/*
 * Counts a match clock down from max_time, draws it as MM:SS each frame, and ends the game as a
 * loss at zero. In a networked sandbox room the component removes itself; otherwise the master
 * client sends its time to everyone when a player joins. END_GAME sets the global game-over flags,
 * freezes time, removes all driving and gun scripts, closes the room and leaves it.
 */
using System.Collections;
using UnityEngine;
using Photon.Pun;
using UnityEngine.SceneManagement;
using Hashtable = ExitGames.Client.Photon.Hashtable;
using Photon.Realtime;
using UnityEngine.UI;

public class timer : MonoBehaviourPunCallbacks
{
    public int max_time;
    public float time;
    [HideInInspector]
    public PhotonView view;

    public Text timer_text;

    public GameObject lose;

    // Start is called before the first frame update
    void Start()
    {
        // Only the component is removed here, not its object.
        if (PhotonNetwork.IsConnected && PhotonNetwork.CurrentRoom.Name == "sandbox")
        {
            print("DESTROYUED");
            Destroy(this);
            return;
        }

        time = max_time;
        view = GetComponent<PhotonView>();
    }

    // Update is called once per frame
    void Update()
    {
        if (AAA.GAMEOVER)
        {
            Destroy(gameObject);
            return;
        }

        time = time - Time.deltaTime;

        timer_text.enabled = true;
        timer_text.text = "";

        // From 600 seconds the minutes have two digits and need no leading zero; 125.4 seconds
        // builds "0", "2", ":" and then "05", shown as 02:05.
        if (time >= 600)
        {
            timer_text.text = timer_text.text + ((int)(time / 60));
            timer_text.text = timer_text.text + ":";
        }
        else
        {
            timer_text.text = timer_text.text + "0";
            timer_text.text = timer_text.text + ((int)(time / 60));
            timer_text.text = timer_text.text + ":";
        }
        if (((int)(time % 60)) >= 10)
        {
            timer_text.text = timer_text.text + ((int)(time % 60));
        }
        else
        {
            timer_text.text = timer_text.text + "0";
            timer_text.text = timer_text.text + ((int)(time % 60));
        }

        if (time <= 0)
        {
            timer_text.enabled = false;
            // Pushes time far past zero so this branch cannot fire again before the object is
            // gone.
            time = 99999;
            END_GAME();
        }
    }

    public override void OnPlayerEnteredRoom(Player player)
    {
        if (!PhotonNetwork.IsMasterClient)
        {
            return;
        }

        // Sends whole seconds to all clients, the master included, so a newcomer starts from the
        // master's clock.
        view.RPC("update_time", RpcTarget.All, (int)time);
    }

    [PunRPC]
    public void update_time(int new_time)
    {
        time = new_time;
    }

    public void END_GAME()
    {
        AAA.GAMEOVER = true;
        AAA.LOST = true;

        if (lose)
        {
            lose.SetActive(true);
        }

        // A time scale of 0 stops scaled time, which halts this countdown along with physics
        // steps.
        Time.timeScale = 0;

        Cursor.lockState = CursorLockMode.None;

        tank_driving_script[] td_scripts = FindObjectsOfType<tank_driving_script>();

        foreach (tank_driving_script tds in td_scripts)
        {
            Destroy(tds);
        }

        gun_script[] gun_scripts = FindObjectsOfType<gun_script>();

        foreach (gun_script gs in gun_scripts)
        {
            Destroy(gs);
        }

        // Closing and hiding the room keeps others from joining the finished match.
        if (PhotonNetwork.IsConnected)
        {
            PhotonNetwork.CurrentRoom.IsOpen = false;
            PhotonNetwork.CurrentRoom.IsVisible = false;
        }

        PhotonNetwork.LeaveRoom(true);
        Destroy(gameObject);
    }
}
