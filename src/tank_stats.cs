/*
 * Holds a tank's settings, health, crew seats and driver name, and runs its death once. In Update,
 * hp at or below zero, or a bot falling below y -10, marks the tank destroyed and has the owning
 * or offline client write the killfeed. It then strips the driving and gun components, swaps every
 * mesh to the dead material, plays the explosion and removes the tank five seconds later.
 * update_crew and update_driver_username are RPC entry points, and OnDestroy asks enable_controls
 * to rebuild its tank list once.
 */
using System.Collections;
using UnityEngine;
using Photon.Pun;
using UnityEngine.SceneManagement;
using Hashtable = ExitGames.Client.Photon.Hashtable;
using Photon.Realtime;

public class tank_stats : MonoBehaviourPunCallbacks
{
    public string TANK_NAME;
    public string DRIVER_USERNAME;
    public bool bot;
    public bool enemy;
    public PhotonView view;

    [HideInInspector]
    public int maxhp;
    public int max_hp;

    public hp_script hp_counter;
    public float max_speed;
    public float acc;
    public float traverse_speed;

    public int max_crew;            //max number of players that can join this tank
    public int custom_cam_distance;
    public float custom_cam_height;
    public bool ignore_camera_obstruction;

    public GameObject DRIVER_CTRLS;
    public GameObject GUNNER_CTRLS;

    public int[] crew_actor_nr;

    [HideInInspector]
    public Material ded_mat;
    public GameObject explosion;

    [HideInInspector]
    public Rigidbody rb;

    [HideInInspector]
    public bool isDestroyed;

    [HideInInspector]
    public bool refreshed_after_death;
    void Awake()
    {
        if (!hp_counter)
            hp_counter = GetComponent<hp_script>();

        // Health starts full; crew seats are sized to max_crew and filled with -1 before any
        // update_crew call.
        hp_counter.hp = max_hp;
        crew_actor_nr = new int[max_crew];
        ded_mat = Resources.Load<Material>("ded tank");
        rb = GetComponent<Rigidbody>();
        isDestroyed = false;

        for (int i = 0; i < max_crew; i++)
        {
            crew_actor_nr[i] = -1;
        }
    }

    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if (!isDestroyed)
        {
            if (hp_counter.hp <= 0 || (bot && transform.position.y <= -10))
            {
                // 9999 is the marker that the UI scripts read as destroyed (anything above 9000);
                // isDestroyed keeps this block from running twice.
                hp_counter.hp = 9999;
                isDestroyed = true;

                // Only the owning client, or an offline game, writes the killfeed, so it appears
                // once; bots pass an empty destroyer name.
                if(view.IsMine || !PhotonNetwork.IsConnected)
                {
                    string destroyer = AAA.username;
                    if (bot)
                    {
                        destroyer = "";
                    }

                    enable_controls.WRITE_KILLFEED(destroyer, TANK_NAME);
                }

                // Removing these stops driving, firing and bot aiming, and leaves the engine sound
                // script without a driver.
                Destroy(GetComponentInChildren<tank_driving_script>());
                Destroy(GetComponentInChildren<gun_script>());
                Destroy(GetComponentInChildren<bot_gunner>());

                MeshRenderer[] allmeshrens = GetComponentsInChildren<MeshRenderer>();
                foreach (MeshRenderer mr in allmeshrens)
                {
                    mr.material = ded_mat;
                }

                FindObjectOfType<enable_controls>().PLAY_SOUND("explode", transform.position.x, transform.position.y, transform.position.z, 250, false);

                Instantiate(explosion, transform.position, transform.rotation).GetComponent<bang_script>().size = 20;

                Invoke("delete_me", 5);
            }
        }
    }

    [PunRPC]
    public void update_crew(int position, int actornr)
    {
        // Positions outside the seat array, or a call before Awake has built it, are ignored.
        if (crew_actor_nr == null || position < 0 || position >= crew_actor_nr.Length)
        {
            return;
        }

        crew_actor_nr[position] = actornr;
    }

    public void delete_me()
    {
        // The owner removes the networked object for everyone; offline the object is destroyed
        // locally.
        if (view.IsMine)
        {
            PhotonNetwork.Destroy(view);
        }
        if (!PhotonNetwork.IsConnected)
        {
            Destroy(gameObject);
        }
    }

    void OnDestroy()
    {
        // The flag keeps the tank list refresh to a single call.
        if (refreshed_after_death)
        {
            return;
        }
        else
        {
            enable_controls.REFRESH_TANKLIST();
            refreshed_after_death = true;
        }
    }

    [PunRPC]
    public void update_driver_username(string newname)
    {
        DRIVER_USERNAME = newname;
    }
}
