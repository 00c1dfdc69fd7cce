using UnityEngine;
using Photon.Pun;
using Photon.Realtime;


/// <summary>
/// Moves a cart along the waypoints of a rail line while a friendly tank touches it, and shows the
/// win screen once it passes the last point.
/// </summary>
public class cart_script : MonoBehaviour, IPunObservable
{

    public bool touching;
    //which line is this cart on?
    public LineRenderer rail;

    //how many charging stations has it passed?
    public int progress;

    public PhotonView view;

    public GameObject WIN;

    [HideInInspector]
    public bool destroyed;

    void Start()
    {
        // In the room named "sandbox" the script removes itself, so the cart never moves or
        // triggers a win there.
        if (PhotonNetwork.IsConnected && PhotonNetwork.CurrentRoom.Name == "sandbox")
        {
            Destroy(this);
            return;
        }

        touching = false;
        // Starts at 1 because the cart heads for the rail point at this index; point 0 is treated
        // as the start.
        progress = 1;

        if (!view)
        {
            view = GetComponent<PhotonView>();
        }

        // Both calls reschedule themselves every second, so ownership is re-requested and the cart
        // is halted again unless a trigger callback sets touching back to true.
        Invoke("take_ownership", 1f);
        Invoke("stop_cart", 1f);
    }

    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (stream.IsWriting)
        {
            //We own this player: send the others our data
            stream.SendNext(progress);
        }
        else
        {
            //Network player, receive data
            progress = (int)stream.ReceiveNext();
        }
    }

    // Update is called once per frame
    void Update()
    {
        
        if(touching)
        {
            // for some reason, moving the cart when NOT the master client causes buggy network behavior
            if (PhotonNetwork.IsMasterClient || !PhotonNetwork.IsConnected)
            {
                // Guards GetPosition against an index past the last rail point.
                if (progress < rail.positionCount)
                {
                    transform.LookAt(rail.GetPosition(progress));
                    // Flattens the facing so the cart drives level even when the next point is
                    // higher or lower.
                    transform.forward = new Vector3(transform.forward.x, 0, transform.forward.z);
                    // Moves at 3 units per second along the flattened heading.
                    transform.position += transform.forward * Time.deltaTime * 3f;

                    Vector3 next_point = rail.GetPosition(progress);
                    next_point.y = 0;
                    Vector3 cart_pos = transform.position;
                    cart_pos.y = 0;
                    // Distance is measured on the ground plane only, so a point counts as reached
                    // within 1 unit horizontally whatever its height.
                    if (Vector3.Distance(next_point, cart_pos) < 1)
                    {
                        progress++;
                    }
                }
            }
            
        }

        if (progress >= rail.positionCount)
        {
            if (view.IsMine || !PhotonNetwork.IsConnected)
            {
                // destroyed stops win from running again on later frames before the network
                // destroy takes effect.
                if (!destroyed)
                {
                    // Every player is sent the win; offline the RPC does not run, so win is called
                    // directly.
                    view.RPC(nameof(win), RpcTarget.All);
                    if (!PhotonNetwork.IsConnected)
                    {
                        win();
                    }
                }
            }
        }
    }

    private void OnTriggerStay(Collider other)
    {
        if (touching)
        {
            return;
        }

        // Any collider in a tank's hierarchy counts; enemy tanks never push the cart.
        tank_stats tank = other.GetComponentInParent<tank_stats>();
        if (tank)
        {
            if (!tank.enemy)
            {
                touching = true;
            }
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (!touching)
        {
            return;
        }

        tank_stats tank = other.GetComponentInParent<tank_stats>();
        if (tank)
        {
            if (!tank.enemy)
            {
                // A friendly tank leaving stops the cart even if another friendly tank is still
                // inside.
                touching = false;
            }
        }
    }

    public void take_ownership()
    {
        if (PhotonNetwork.IsMasterClient)
        {
            if (!view.IsMine)
            {
                view.RequestOwnership();
                
            }
        }
        // Repeats forever, so the current master client keeps claiming the view after ownership
        // changes.
        Invoke("take_ownership", 1f);
    }

    public void stop_cart()
    {
        if (PhotonNetwork.IsMasterClient || !PhotonNetwork.IsConnected)
        {
            // Resets every second; OnTriggerStay has to set it again for the cart to keep moving.
            touching = false;
        }
        Invoke("stop_cart", 1f);
    }

    [PunRPC]
    public void win()
    {
        WIN.SetActive(true);
        destroyed = true;
        // Only the owner removes the cart across the network; the others wait for that.
        if (view.IsMine || !PhotonNetwork.IsConnected)
        {
            PhotonNetwork.Destroy(view);
        }
    }
}
