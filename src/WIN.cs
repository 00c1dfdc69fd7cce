/*
 * When enabled, ends the match as a win. It deals 1000 damage to every hp_script, removes the
 * control buttons and sets the game-over flags to a win. If connected, it closes and hides the
 * Photon room, and it then leaves the room.
 */
using UnityEngine;

public class WIN : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    void OnEnable()
    {
        hp_script[] people = FindObjectsOfType<hp_script>();
        for (int i = 0; i < people.Length; i++)
        {
            people[i].take_damage(1000);
        }
        FindAnyObjectByType<enable_controls>().delete_all_buttons();
        AAA.GAMEOVER = true;
        AAA.LOST = false;
        if (Photon.Pun.PhotonNetwork.IsConnected)
        {
            Photon.Pun.PhotonNetwork.CurrentRoom.IsOpen = false;
            Photon.Pun.PhotonNetwork.CurrentRoom.IsVisible = false;
        }
        Photon.Pun.PhotonNetwork.LeaveRoom(true);
    }
}
