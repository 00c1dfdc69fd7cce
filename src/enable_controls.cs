/*
 * Handles the local player's tank seat and the tank-selection screen. REFRESH_TANKLIST rebuilds
 * the static tank and people lists. Picking a tank only points the spectator camera at it.
 * take_control claims seat 0 (driver) or 1 (gunner) by broadcasting update_crew with the local
 * actor number, and exit_controls releases a seat by sending -1. update_tank_list rebuilds one
 * button per non-bot tank and reschedules itself. The class also spawns tanks, plays networked
 * sounds and runs a killfeed that empties five seconds after its last line.
 */
using System.Collections.Generic;
using UnityEngine;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine.UI;

public class enable_controls : MonoBehaviourPunCallbacks
{
    /// <summary>
    /// These static lists are only as current as the last REFRESH_TANKLIST call.
    /// </summary>
    public static tank_stats[] ALL_TANKS;
    public static List<tank_stats> RED_TANKS;
    public static List<tank_stats> FRIENDLY_TANKS;
    public static person_script[] ALL_PEOPLE;

    public GameObject main_tank;

    [HideInInspector]
    public tank_stats stats;

    public bool inTank;
    public GameObject spectator;

    public Animation black_fade_anim;

    [HideInInspector]
    public GameObject DRIVER_CTRLS;
    [HideInInspector]
    public GameObject GUNNER_CTRLS;

    [HideInInspector]
    public List<GameObject> empty_tank_to_delete;

    [HideInInspector]
    public GameObject[] all_buttons;
    public GameObject list_button_template;
    public GameObject SELECTION_BUTTONS;

    public GameObject join_text;

    public GameObject SOUND_OBJ;

    [HideInInspector]
    public PhotonView view;
    public Button[] control_buttons;
    public float timer;
    ColorBlock default_block;

    /// <summary>
    /// This is static so WRITE_KILLFEED and the RPC can reach it. Start points it at this
    /// instance's killfeed_local.
    /// </summary>
    public static Text killfeed_text;
    public Text killfeed_local;
    public static PhotonView static_view;
    [HideInInspector]
    public float hide_killfeed_timer;

    public string[] tank_names;

    private void Awake()
    {
        REFRESH_TANKLIST();
        // In the sandbox room, the room is kept open and every enemy tank and person is removed on
        // load.
        if (PhotonNetwork.IsConnected && PhotonNetwork.CurrentRoom.Name == "sandbox")
        {
            PhotonNetwork.CurrentRoom.IsOpen = true;
            for (int i = 0; i < RED_TANKS.Count; i++)
            {
                Destroy(RED_TANKS[i].gameObject);
            }

            for (int i = 0; i < ALL_PEOPLE.Length; i++)
            {
                Destroy(ALL_PEOPLE[i].gameObject);
            }
        }
    }

    public static void REFRESH_TANKLIST()
    {
        // FindObjectsOfType skips inactive objects, so disabled tanks are left out. A tank with
        // enemy set goes to RED_TANKS, and every other tank goes to FRIENDLY_TANKS.
        ALL_TANKS = FindObjectsOfType<tank_stats>();
        RED_TANKS = new List<tank_stats>();
        FRIENDLY_TANKS = new List<tank_stats>();

        for (int i = 0; i < ALL_TANKS.Length; i++)
        {
            if (ALL_TANKS[i].enemy)
            {
                RED_TANKS.Add(ALL_TANKS[i]);
            }
            else
            {
                FRIENDLY_TANKS.Add(ALL_TANKS[i]);
            }
        }

        ALL_PEOPLE = FindObjectsOfType<person_script>();
    }

    // Start is called before the first frame update
    void Start()
    {

        SELECTION_BUTTONS.SetActive(true);
        black_fade_anim.enabled = false;
        spectator.SetActive(true);
        inTank = false;
        view = GetComponent<PhotonView>();

        killfeed_text = killfeed_local;
        static_view = view;

        // The first button's colours, with the normal colour set to white, become the resting look
        // that anim_control_buttons restores.
        default_block = control_buttons[0].colors;
        default_block.normalColor = Color.white;

        // Starts the self-rescheduling refresh of the tank list.
        update_tank_list();

        Cursor.lockState = CursorLockMode.None;
    }


    [PunRPC]
    public void PLAY_SOUND(string sound_name, float x, float y, float z, int min_distance, bool isMusic)
    {
        GameObject sndobj = Instantiate(SOUND_OBJ, new Vector3(x, y, z), Quaternion.Euler(0, 0, 0));
        sound_obj_script script = sndobj.GetComponent<sound_obj_script>();
        // Clips load by name from Resources/SFX, so sound_name must match a clip file there.
        script.sound = Resources.Load<AudioClip>("SFX/" + sound_name);
        script.min_distance = min_distance;
        script.isMusic = isMusic;

        // Both ricochet sounds get a random pitch from half to double, so repeated hits sound
        // different.
        if(sound_name == "ricochet")
        {
            script.GetComponent<AudioSource>().pitch = Random.Range(0.5f, 2f);
        }

        if (sound_name == "ricochet light")
        {
            script.GetComponent<AudioSource>().pitch = Random.Range(0.5f, 2f);
        }
    }


    public void set_new_tank(tank_stats new_stats)
    {
        // Runs before stats is replaced, because exit_controls frees seats in the old tank through
        // the old stats.
        exit_controls();

        stats = new_stats;
        //reference to the main tank gameobject
        main_tank = stats.gameObject;

        DRIVER_CTRLS = stats.DRIVER_CTRLS;
        if (DRIVER_CTRLS)
        {
            // Selecting a tank only spectates it. Both control sets stay off until a seat is
            // taken.
            DRIVER_CTRLS.SetActive(false);
        }

        GUNNER_CTRLS = stats.GUNNER_CTRLS;
        if (GUNNER_CTRLS)
        {
            GUNNER_CTRLS.SetActive(false);
        }

        spectator.GetComponent<spectator_cam_script>().spectating_tank = main_tank;

    }

    public void exit_controls()
    {
        Cursor.lockState = CursorLockMode.None;

        spectator.GetComponent<spectator_cam_script>().spectating_tank = null;
        spectator.SetActive(true);
        inTank = false;

        SELECTION_BUTTONS.SetActive(true);
        update_tank_list();

        // Seats are freed only when this client's actor number is the one recorded in them, so
        // leaving never clears another player's seat. The driver name is cleared before the driver
        // seat.
        if (DRIVER_CTRLS)
        {
            if (stats.crew_actor_nr[0] == PhotonNetwork.LocalPlayer.ActorNumber)
            {
                stats.view.RPC(nameof(stats.update_driver_username), RpcTarget.AllBuffered, "");
            }
            DRIVER_CTRLS.SetActive(false);
            if (stats.crew_actor_nr[0] == PhotonNetwork.LocalPlayer.ActorNumber)
            {
                stats.view.RPC(nameof(stats.update_crew), RpcTarget.AllBuffered, 0, -1);
            }
        }

        // A gunner seat exists only on tanks with max_crew of 2 or more.
        if (GUNNER_CTRLS && stats.max_crew >= 2)
        {
            GUNNER_CTRLS.SetActive(false);
            if (stats.crew_actor_nr[1] == PhotonNetwork.LocalPlayer.ActorNumber)
            {
                stats.view.RPC(nameof(stats.update_crew), RpcTarget.AllBuffered, 1, -1);
            }
        }
    }

    void Update()
    {
        if(AAA.GAMEOVER)
        {
            spectator.SetActive(true);
        }

        if(Camera.main)
            Camera.main.useOcclusionCulling = false;

        hide_killfeed_timer -= Time.deltaTime;

        if(hide_killfeed_timer <= 0)
        {
            killfeed_local.text = "";
        }

        if (inTank)
        {
            // If the tank object was destroyed while seated, main_tank tests false and the player
            // drops back to spectating.
            if (!main_tank)
            {
                exit_controls();
            }
        }

        if(Input.GetKeyDown(KeyCode.Alpha0))
        {
            if(!settings_script.settings_active)
            {
                exit_controls();
                update_tank_list();
            }
            
        }

        if (Input.GetKeyDown(KeyCode.Alpha1))
        {
            if(stats && !settings_script.settings_active)
            {
                // A seat is taken only while it holds -1 and the tank's hp is not above 9000.
                if (stats.crew_actor_nr[0] != -1 || stats.hp_counter.hp > 9000f)
                {
                    return;
                }

                take_control(stats, DRIVER_CTRLS, 0);
                // Sent buffered, so players who join later also see the driver's name.
                stats.view.RPC(nameof(stats.update_driver_username), RpcTarget.AllBuffered, AAA.username);
            }
        }

        if (Input.GetKeyDown(KeyCode.Alpha2))
        {
            if(stats && stats.max_crew >= 2 && !settings_script.settings_active)
            {
                if (stats.crew_actor_nr[1] != -1 || stats.hp_counter.hp > 9000f)
                {
                    return;
                }

                take_control(stats, GUNNER_CTRLS, 1);
            }
        }

        anim_control_buttons();

        // Buttons 1 and 2 follow the driver and gunner seats. They show for a selected tank with
        // hp under 9000 and are clickable only while that seat holds -1. Otherwise every control
        // button is hidden.
        if (stats && stats.hp_counter.hp < 9000){
            control_buttons[0].gameObject.SetActive(true);
            control_buttons[1].gameObject.SetActive(true);
            if (stats.crew_actor_nr[0] == -1)
            {
                control_buttons[1].interactable = true;
            } else
            {
                control_buttons[1].interactable = false;
            }
            if(stats.max_crew >= 2)
            {
                control_buttons[2].gameObject.SetActive(true);
                if (stats.crew_actor_nr[1] == -1)
                {
                    control_buttons[2].interactable = true;
                }
                else
                {
                    control_buttons[2].interactable = false;
                }
            }else
            {
                control_buttons[2].gameObject.SetActive(false);
            }
        }
        else
        {
            foreach(Button button in control_buttons)
            {
                button.gameObject.SetActive(false);
            }
        }

    }




    public void take_control(tank_stats current_stats, GameObject controls_to_enable, int seatnr)
    {
        if (AAA.GAMEOVER)
        {
            return;
        }

        // Frees any seat this client held before claiming the new one.
        exit_controls();

        controls_to_enable.SetActive(true);
        // Buffered, so late joiners also see the seat as taken.
        current_stats.view.RPC(nameof(current_stats.update_crew), RpcTarget.AllBuffered, seatnr, PhotonNetwork.LocalPlayer.ActorNumber);
        spectator.SetActive(false);
        inTank = true;
        SELECTION_BUTTONS.SetActive(false);
        delete_all_buttons();

        play_anim();

    }

    public void play_anim()
    {
        black_fade_anim.Stop();
        black_fade_anim.enabled = true;
        black_fade_anim.Play();
    }

    public override void OnPlayerLeftRoom(Player otherPlayer)
    {
        //if a guy leaves, then we want to check each tank to see if they are empty
        if(PhotonNetwork.IsMasterClient)
        {
            // Only the master client does this cleanup, so each departure is handled once. Seats
            // held by the leaving actor are reset to -1. A tank counts as empty when all of its
            // seats read -1.
            REFRESH_TANKLIST();

            for(int i = 0; i < ALL_TANKS.Length; i++)
            {
                int empty = 0;
                tank_stats current_tank = ALL_TANKS[i];
                for (int j = 0; j < current_tank.crew_actor_nr.Length; j++)
                {
                    if (current_tank.crew_actor_nr[j] == otherPlayer.ActorNumber)
                    {
                        current_tank.view.RPC(nameof(current_tank.update_crew), RpcTarget.AllBuffered,
                            j, -1);
                    }

                    //check if empty
                    if(current_tank.crew_actor_nr[j] == -1)
                    {
                        empty++;
                    }
                }

                if(empty == current_tank.crew_actor_nr.Length)
                {
                    //all members are empty

                    empty_tank_to_delete.Add(current_tank.gameObject);
                    //force ownership
                    current_tank.view.RequestOwnership();
                    // One delayed delete_empty_tank call is queued per empty tank, giving the
                    // ownership request a second before the network destroy.
                    Invoke("delete_empty_tank", 1f);
                }


            }


        }
    }

    /// <summary>
    /// Each call removes the oldest queued tank, so the calls and queue entries pair up one to one
    /// in order.
    /// </summary>
    public void delete_empty_tank()
    {
        // Each call takes the oldest of the tanks queued, one call each.
        PhotonNetwork.Destroy(empty_tank_to_delete[0]);
        // If ownership has not arrived, the object is also removed locally.
        if(!empty_tank_to_delete[0].GetComponent<PhotonView>().IsMine)
        {

            Destroy(empty_tank_to_delete[0]);
        }
        empty_tank_to_delete.RemoveAt(0);
        REFRESH_TANKLIST();
    }

    public void update_tank_list()
    {
        if (AAA.GAMEOVER)
        {
            spectator.GetComponent<spectator_cam_script>().spectating_tank = null;
            spectator.SetActive(true);
            return;
        }
        REFRESH_TANKLIST();


        if (!inTank)
        {
            //make as many buttons as there are tanks lol
            delete_all_buttons();

            join_text.SetActive(false);

            // The array is sized for every tank, but only non-bot tanks get a button, so entries
            // for bot tanks stay null.
            all_buttons = new GameObject[ALL_TANKS.Length];
            // Buttons stack downward from y = -150 in steps of 50, so the first sits at -150 and
            // the third at -250.
            int button_y = -150;
            for (int i = 0; i < ALL_TANKS.Length; i++)
            {
                if(!ALL_TANKS[i].bot)
                {
                    join_text.SetActive(true);

                    GameObject this_button = Instantiate(list_button_template, GetComponentInChildren<Canvas>().transform);
                    this_button.GetComponent<RectTransform>().anchoredPosition = new Vector3(360, button_y);
                    this_button.GetComponent<tank_select_button>().assigned_tank = ALL_TANKS[i];
                    this_button.GetComponent<tank_select_button>().controls = this;

                    this_button.GetComponentInChildren<Text>().text = ALL_TANKS[i].TANK_NAME;

                    // Icon 0 shows that a gunner seat exists, icon 1 that the driver seat is
                    // taken, and icon 2 that the gunner seat is taken.
                    this_button.GetComponent<tank_select_button>().seat_imgs[0].enabled = ALL_TANKS[i].max_crew >= 2;
                    this_button.GetComponent<tank_select_button>().seat_imgs[1].enabled = ALL_TANKS[i].crew_actor_nr[0] != -1;
                    this_button.GetComponent<tank_select_button>().seat_imgs[2].enabled = ALL_TANKS[i].max_crew >= 2 && ALL_TANKS[i].crew_actor_nr[1] != -1;


                    all_buttons[i] = this_button;
                    button_y -= 50;
                }
                
            }
        }

        // Refreshes every 10 s while seated and every 1 s while choosing. The GAMEOVER branch
        // returns before this point, which ends the loop.
        if (inTank)
        {
            Invoke("update_tank_list", 10f);
        }
        else
        {
            Invoke("update_tank_list", 1f);
        }
    }

    public void delete_all_buttons()
    {
        for (int i = 0; i < all_buttons.Length; i++)
        {
            Destroy(all_buttons[i]);
        }
    }

    /// <summary>
    /// Spawns at a random whole x from -100 to 99 at height 10, because integer Random.Range
    /// excludes its maximum.
    /// </summary>
    public void spawn_new_tank()
    {
        // give random spawn location
        Vector3 randompos = new Vector3(Random.Range(-100,100), 10, 0);

        if(PhotonNetwork.IsConnected)
        {
            GameObject netwtank = PhotonNetwork.Instantiate("TANKS/Mk.Light", randompos, Quaternion.Euler(0, 0, 0));
            set_new_tank(netwtank.GetComponent<tank_stats>());
            
        } else
        {
            GameObject tank_copy = Instantiate(Resources.Load<GameObject>("TANKS/Mk.Light"), randompos, Quaternion.Euler(0, 0, 0));
            set_new_tank(tank_copy.GetComponent<tank_stats>());
        }


    }

    public void spawn_random()
    {
        // give random spawn location
        Vector3 randompos = new Vector3(Random.Range(-100, 100), 10, 0);
        // Integer Random.Range excludes the upper bound, so the index always falls inside
        // tank_names.
        string tankname = tank_names[Random.Range(0, tank_names.Length)];
        if (PhotonNetwork.IsConnected)
        {
            GameObject netwtank = PhotonNetwork.Instantiate("TANKS/"+ tankname, randompos, Quaternion.Euler(0, 0, 0));
            set_new_tank(netwtank.GetComponent<tank_stats>());

        }
        else
        {
            GameObject tank_copy = Instantiate(Resources.Load<GameObject>("TANKS/" + tankname), randompos, Quaternion.Euler(0, 0, 0));
            set_new_tank(tank_copy.GetComponent<tank_stats>());
        }
    }


    public static void WRITE_KILLFEED(string uname, string killed_tank)
    {
        // The line is broadcast through the scene's instance view. When not connected, it is also
        // written directly on this client.
        FindObjectOfType<enable_controls>().view.RPC(nameof(write_local_killfeed),
            RpcTarget.All, uname, killed_tank);

        if (!PhotonNetwork.IsConnected)
        {
            FindObjectOfType<enable_controls>().write_local_killfeed(uname, killed_tank);
        }
    }

    [PunRPC]
    public void write_local_killfeed(string uname, string killed_tank)
    {
        // A null or empty name leaves off the owner prefix: ("", "Mk.Light") gives " Mk.Light
        // destroyed", while ("p1", "Mk.Light") gives "p1's Mk.Light destroyed".
        if(uname == null)
        {
            uname = "";
        }
        if(uname.Length > 0)
        {
            uname += "'s";
        }
        // Lines pile up until Update clears the text once hide_killfeed_timer runs out, five
        // seconds after the latest line.
        killfeed_text.text += uname + " " + killed_tank + " destroyed\n";
        hide_killfeed_timer = 5f;
    }

    public void anim_control_buttons()
    {
        timer += Time.deltaTime;

        // Only buttons 1 and 2 (driver and gunner) pulse. Button 0 keeps its look.
        for(int i = 1; i < 3; i++)
        {
            Button button = control_buttons[i];
            if (button.interactable && !inTank)
            {
                //animate background

                float amount = Mathf.Sin(timer * 5) * 0.25f + 0.75f;

                // On the same sine, brightness swings from 0.5 to 1.0 and scale from 0.65 to 0.85,
                // at about 0.8 cycles per second.
                ColorBlock bl = button.colors;
                bl.normalColor = new Color(amount, amount, amount, 1f);
                button.colors = bl;

                float scale = Mathf.Sin(timer * 5) * 0.1f + 0.75f;
                button.transform.localScale = Vector3.one * scale;
            }
            else
            {
                button.colors = default_block;
                button.transform.localScale = Vector3.one * 0.75f;
            }
        }
    }


}
