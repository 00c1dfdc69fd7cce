/*
 * Moves the player from the menu into a named Photon room by walking through connection, lobby and
 * room steps. doeverything starts at whichever step the client has reached, and the callbacks
 * carry it forward. player_wants_to_join keeps a lobby join from entering a room before a button
 * asked for one. Entering a room loads the game scene for the room.
 */
using Photon.Pun;
using UnityEngine;
using Photon.Realtime;

public class join_room : MonoBehaviourPunCallbacks
{
    public static string room_name;

    private bool player_wants_to_join;

    public void doeverything()
    {
        player_wants_to_join = true;
        // Already in the lobby joins at once; connected but outside the lobby joins it first;
        // otherwise it connects, and OnConnectedToMaster then joins the lobby.
        if (PhotonNetwork.IsConnected && PhotonNetwork.InLobby)
        {
            create_or_join();
            print("1");
        }
        else if (PhotonNetwork.IsConnected) 
        {
            PhotonNetwork.JoinLobby();
            print("2");
        }
        else    
        {
            PhotonNetwork.ConnectUsingSettings();
            print("3");
        }
    }

    void Awake()
    {}

    void Start()
    {
        player_wants_to_join = false;
    }
    public override void OnConnectedToMaster() { PhotonNetwork.JoinLobby(); }
    public override void OnJoinedLobby()
    {
        print("joined lobby");
        if (!player_wants_to_join)
        {
            return; 
        }

        create_or_join();

    }
    public override void OnJoinedRoom()
    {
        print((PhotonNetwork.CurrentRoom.PlayerCount - 1).ToString() + " other players online.");
        // PhotonNetwork.LoadLevel loads the game scene on entering the room.
        PhotonNetwork.LoadLevel("SampleScene");
    }

    public void create_or_join()
    {
        if(room_name == "")
        {
            room_name = "coop";
        }
        print("joining room");
        PhotonNetwork.JoinOrCreateRoom(room_name, new RoomOptions(), TypedLobby.Default);
    }

    public override void OnJoinRoomFailed(short returnCode, string message)
    {
        print("failed: \n" + message);
    }

}
