/*
 * Runs the room's text chat. Start hides the UI and announces the join, Update counts down
 * hide_chat_in and handles Return, and every shown line passes through write_to_chat, which resets
 * a five-second visibility window that chat() also holds open while typing.
 */
using UnityEngine;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class chat_script : MonoBehaviourPunCallbacks
{
    public bool chatting;
    public Text chatText;
    public InputField input;
    public PhotonView view;
    [HideInInspector]
    public float hide_chat_in;

    // Start is called before the first frame update
    void Start()
    {
        chatting = false;
        chatText.text = "";
        input.text = "";
        chatText.enabled = false;
        input.gameObject.SetActive(false);

        if (!view)
        {
            view = GetComponent<PhotonView>();
        }

        if(PhotonNetwork.IsConnected)
        {
            // The join notice goes to every client, this one included, while the player count
            // below is written only on this client.
            view.RPC("write_to_chat", RpcTarget.All, "[System] " + AAA.username + " joined.");
            write_to_chat("[System] " + PhotonNetwork.CurrentRoom.PlayerCount.ToString() + " total players online.");
        }
    }

    // Update is called once per frame
    void Update()
    {
        hide_chat_in -= Time.deltaTime;
        if(hide_chat_in <= 0)
        {
            chatText.enabled = false;
        }
        else
        {
            chatText.enabled = true;
        }

        if(Input.GetKeyDown(KeyCode.Return))
        {
            // Return opens or closes the box when chat is closed or the box is empty. A message is
            // sent only when chat is open and the box has text. Clearing the selection before
            // setting it makes the event system focus the field again.
            if (!chatting || input.text.Length < 1)
            {
                chatting = !chatting;
                input.gameObject.SetActive(chatting);
                EventSystem.current.SetSelectedGameObject(null);
                EventSystem.current.SetSelectedGameObject(input.gameObject);
            }
            else
            {
                string new_msg = AAA.username + ": " + input.text;
                view.RPC("write_to_chat", RpcTarget.All, new_msg);
                input.text = "";
                input.gameObject.SetActive(false);
                chatting = false;
            }
        }

        chat();
    }

    [PunRPC]
    public void write_to_chat(string newline)
    {
        hide_chat_in = 5f;
        // Lines are prepended, so the newest message sits on top.
        chatText.text = newline + "\n" + chatText.text;
    }



    public void chat()
    {
        if (!chatting)
        {
            input.gameObject.SetActive(false);
        }
        else
        {
            hide_chat_in = 5f;
        }
    }

    public override void OnPlayerLeftRoom(Player otherPlayer)
    {
        // Only the master client announces a departure, so it is written once and not once per
        // remaining player.
        if (!PhotonNetwork.IsMasterClient)
        {
            return;
        }

        view.RPC("write_to_chat", RpcTarget.All, "[System] Player disconnected.");
    }
}
