// Stand-in for the networking library (Photon PUN: Photon.Pun, Photon.Realtime, ExitGames.Client.Photon).
// There is no server: one local client and an in-process room, written from what the game calls. Other
// players exist only when the host adds them (its `join` and `leave` commands).
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace ExitGames.Client.Photon
{
    public class Hashtable : Dictionary<object, object> { }
}

namespace Photon.Realtime
{
    public class Player
    {
        public int ActorNumber { get; internal set; }
        public string NickName { get; internal set; }
    }

    public class Room
    {
        internal readonly List<Player> players = new List<Player>();
        public string Name { get; internal set; }
        public int PlayerCount => players.Count;
        public bool IsOpen { get; set; } = true;
        public bool IsVisible { get; set; } = true;
    }

    public class RoomOptions { }

    public class TypedLobby
    {
        public static readonly TypedLobby Default = new TypedLobby();
    }
}

namespace Photon.Pun
{
    using Photon.Realtime;

    public enum RpcTarget
    {
        All,
        Others,
        AllBuffered,
        OthersBuffered,
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class PunRPC : Attribute { }

    public struct PhotonMessageInfo { }

    public class PhotonStream
    {
        readonly List<object> data;
        int read_at;

        public PhotonStream(bool write, object[] incomingData)
        {
            IsWriting = write;
            data = new List<object>(incomingData ?? new object[0]);
        }

        public bool IsWriting { get; }
        public void SendNext(object obj) => data.Add(obj);
        public object ReceiveNext() => data[read_at++];
        public object[] ToArray() => data.ToArray();
    }

    public interface IPunObservable
    {
        void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info);
    }

    public class PhotonView : MonoBehaviour
    {
        public int OwnerActorNr;

        // A view with no owner belongs to the room and is the master client's.
        public bool IsMine => OwnerActorNr == 0 ? PhotonNetwork.IsMasterClient : OwnerActorNr == PhotonNetwork.LocalPlayer.ActorNumber;

        // Granted to the local player at once.
        public void RequestOwnership() => OwnerActorNr = PhotonNetwork.LocalPlayer.ActorNumber;

        // In a room, a call for everyone runs the method on this object now; remote players are not
        // reached from here. Out of a room nothing runs.
        public void RPC(string methodName, RpcTarget target, params object[] parameters)
        {
            if (!PhotonNetwork.InRoom || target == RpcTarget.Others || target == RpcTarget.OthersBuffered)
                return;
            foreach (MonoBehaviour mb in gameObject.GetComponents<MonoBehaviour>())
            {
                foreach (MethodInfo m in mb.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (m.Name != methodName || m.GetCustomAttribute<PunRPC>() == null || m.GetParameters().Length != parameters.Length)
                        continue;
                    try
                    {
                        m.Invoke(mb, parameters);
                    }
                    catch (TargetInvocationException e)
                    {
                        Console.Error.WriteLine(e.InnerException);
                    }
                }
            }
        }
    }

    public class MonoBehaviourPun : MonoBehaviour
    {
        public PhotonView photonView => GetComponent<PhotonView>();
    }

    public class MonoBehaviourPunCallbacks : MonoBehaviourPun
    {
        public virtual void OnConnectedToMaster() { }
        public virtual void OnJoinedLobby() { }
        public virtual void OnJoinedRoom() { }
        public virtual void OnJoinRoomFailed(short returnCode, string message) { }
        public virtual void OnPlayerEnteredRoom(Player newPlayer) { }
        public virtual void OnPlayerLeftRoom(Player otherPlayer) { }
    }

    public static class PhotonNetwork
    {
        static bool connected;
        static readonly Player offline_player = new Player { ActorNumber = -1, NickName = "" };

        public static bool IsConnected => connected;
        public static bool InLobby { get; private set; }
        public static Room CurrentRoom { get; private set; }
        public static bool InRoom => CurrentRoom != null;
        public static Player LocalPlayer => InRoom ? CurrentRoom.players[0] : offline_player;
        /// <summary>
        /// True for any client in a room, because the local player is always the room's first actor
        /// here. In PUN it is true only for the client the server names as master.
        /// </summary>
        public static bool IsMasterClient => InRoom;

        // Callbacks reach every enabled callback script on an active object.
        static void callback(Action<MonoBehaviourPunCallbacks> call)
        {
            foreach (MonoBehaviourPunCallbacks target in UnityEngine.Object.FindObjectsOfType<MonoBehaviourPunCallbacks>())
            {
                if (!target.enabled || !target)
                    continue;
                try
                {
                    call(target);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine(e);
                }
            }
        }

        public static bool ConnectUsingSettings()
        {
            Engine.next_frame(() =>
            {
                connected = true;
                callback(c => c.OnConnectedToMaster());
            });
            return true;
        }

        public static bool JoinLobby()
        {
            if (!connected)
                return false;
            Engine.next_frame(() =>
            {
                InLobby = true;
                callback(c => c.OnJoinedLobby());
            });
            return true;
        }

        /// <summary>
        /// roomOptions and typedLobby are ignored here. PUN applies them to the room it creates and
        /// the lobby it lists it in. The local player always joins as actor 1 with an empty
        /// nickname.
        /// </summary>
        public static bool JoinOrCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
        {
            if (!connected || InRoom)
                return false;
            Engine.next_frame(() =>
            {
                InLobby = false;
                CurrentRoom = new Room { Name = roomName };
                CurrentRoom.players.Add(new Player { ActorNumber = 1, NickName = "" });
                callback(c => c.OnJoinedRoom());
            });
            return true;
        }

        public static void LoadLevel(string levelName) => UnityEngine.SceneManagement.SceneManager.LoadScene(levelName);

        // The next frame the client is out of the room and back on the master server.
        public static bool LeaveRoom(bool becomeInactive = true)
        {
            if (!InRoom)
                return false;
            Engine.next_frame(() =>
            {
                CurrentRoom = null;
                callback(c => c.OnConnectedToMaster());
            });
            return true;
        }

        /// <summary>
        /// Takes effect at once and calls no callback. PUN disconnects asynchronously and then
        /// calls OnDisconnected.
        /// </summary>
        public static void Disconnect()
        {
            connected = false;
            InLobby = false;
            CurrentRoom = null;
        }

        // Loads the prefab from Resources and makes every view in it the local player's.
        public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group = 0)
        {
            GameObject prefab = Resources.Load<GameObject>(prefabName);
            if (!prefab)
            {
                Debug.Log("PhotonNetwork.Instantiate: no prefab at " + prefabName);
                return null;
            }
            GameObject go = UnityEngine.Object.Instantiate(prefab, position, rotation);
            foreach (PhotonView view in go.GetComponentsInChildren<PhotonView>(true))
                view.OwnerActorNr = LocalPlayer.ActorNumber;
            return go;
        }

        public static void Destroy(GameObject targetGo) => UnityEngine.Object.Destroy(targetGo);
        public static void Destroy(PhotonView targetView) => UnityEngine.Object.Destroy(targetView.gameObject);

        // Another player joins or leaves the room; the host's `join` and `leave` call these.
        public static void add_player(string nick_name)
        {
            if (!InRoom)
                return;
            Player p = new Player { ActorNumber = CurrentRoom.players[CurrentRoom.players.Count - 1].ActorNumber + 1, NickName = nick_name };
            CurrentRoom.players.Add(p);
            callback(c => c.OnPlayerEnteredRoom(p));
        }

        public static void remove_player(string nick_name)
        {
            Player p = CurrentRoom?.players.Find(x => x.NickName == nick_name && x != LocalPlayer);
            if (p == null)
                return;
            CurrentRoom.players.Remove(p);
            callback(c => c.OnPlayerLeftRoom(p));
        }
    }
}
