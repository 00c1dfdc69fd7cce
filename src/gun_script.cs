/*
 * Aims and fires one turret, from mouse input for a player or toward whatever AIM_AT holds when
 * bot is set. Each frame Update runs firing, trigger release, aiming, zoom and spread decay in
 * that order. aim points this transform at AIM_AT and adds input and recoil. It then swings the
 * elevation and azimuth parts toward that direction at their traverse speeds, raising spread while
 * they move, and for players it finally places the camera. A shot needs both cooled_down and
 * released_trigger: fire clears both, an Invoke restores cooled_down after reload_time, and
 * letting go of the left mouse button restores released_trigger.
 */
using UnityEngine;
using Photon.Realtime;
using System.Linq;
using Photon.Pun;

public class gun_script : MonoBehaviour
{
    private enable_controls enbl_ctrls;

    public bool bot;

    public PhotonView[] turret_views;

    [HideInInspector]
    public Vector3 AIM_AT;

    public float damage;
    public float pen;
    public int shots_per_burst;
    public float pellet_cooldown;
    public float reload_time;
    public float inaccuracy;
    public float max_inaccuracy;
    public float aim_time;
    public float bullet_size;
    public float recoil_amt;
    public float zoom;

    [HideInInspector]
    public bool cooled_down;
    [HideInInspector]
    public bool released_trigger;
    [HideInInspector]
    public float current_inaccuracy;

    public GameObject shot_loc;
    public GameObject bullet;
    public AudioSource sound;
    public GameObject sight_loc;

    private Vector3 og_pos;
    private bool using_ogpos;


    public crosshair_ui crosshair;

    public Camera guncam;

    [HideInInspector] public float ogfov;
    [HideInInspector] public float scope_sens;

    [HideInInspector] public int cam_distance;
    [HideInInspector] public float cam_height;
    [HideInInspector] public bool ignore_cam_raycast;

    public GameObject scope_vignette;

    public reload_bars_script reload_bars;
    public reload_text_script reload_text;
    public GameObject bang;
    public GameObject obj_horizontal;
    public GameObject obj_vertical;
    public bool require_rmb_to_aim;

    [HideInInspector]
    public float angleInDegrees;
    [HideInInspector]
    public float updown;
    public float camangle;
    public float camupdown;
    public float side_bounds;
    public float vertical_bounds;
    public float horizontal_traverse;
    public float vertical_traverse;
    public bool local_cam_aim;
    public bool third_person_view;

    [HideInInspector]
    public bool azimuth_and_elevation_same_obj;

    [HideInInspector]
    public float current_recoil;

    [HideInInspector]
    public bool to_right;

    void Awake()
    {
        // Default aim point one unit ahead, so LookAt has a target before any aim update. Bots
        // stop here and skip all camera setup.
        AIM_AT = transform.position + transform.forward;

        enbl_ctrls = FindObjectOfType<enable_controls>();

        if (bot)
        { return; }

        // Unscoped field of view is taken from the camera, or 60 if none is assigned. Zoom and
        // third-person checks compare against this value.
        ogfov = 60;
        if (guncam)
        { ogfov = guncam.fieldOfView; }


        using_ogpos = false;
        // When this object is itself the sight, its starting local position is remembered and
        // restored each frame in aim.
        if (sight_loc == this.gameObject)
        {
            og_pos = transform.localPosition;
            using_ogpos = true;
        }
    }

    private void OnEnable()
    {
        if (bot)
        { return; }

        if (!guncam)
        { guncam = GetComponent<Camera>(); }
        // Each enable starts unscoped at full sensitivity with no recoil, and reads camera
        // distance, height and obstruction handling from the parent tank_stats.
        guncam.fieldOfView = ogfov;
        scope_sens = 1f;
        scope_vignette.SetActive(false);
        current_recoil = 0f;
        cam_distance = GetComponentInParent<tank_stats>().custom_cam_distance;
        cam_height = GetComponentInParent<tank_stats>().custom_cam_height;
        ignore_cam_raycast = GetComponentInParent<tank_stats>().ignore_camera_obstruction;

        // Requests ownership of each assigned turret view, skipping empty slots.
        for (int i = 0; i < turret_views.Length; i++)
        {
            if (turret_views[i])
                turret_views[i].RequestOwnership();
        }


        if (!require_rmb_to_aim)
        {
            // The cursor is locked unless aiming needs the right mouse button held.
            Cursor.lockState = CursorLockMode.Locked;
        }
    }

    void Start()
    {
        if (!bot)
        {
            if (!crosshair)
            { crosshair = GetComponentInChildren<crosshair_ui>(); }
            guncam.fieldOfView = ogfov;

        }
        cooled_down = true;
        released_trigger = true;
        updown = 0f;
        angleInDegrees = 0f;

        // True when one object does both elevation and azimuth, which makes aim rotate it as a
        // single part.
        azimuth_and_elevation_same_obj = obj_vertical == obj_horizontal;
    }

    void Update()
    {
        // firing runs before check_release_trigger, so the frame the button is first pressed can
        // fire, and the trigger only rearms on a later frame with the button up.
        firing();
        check_release_trigger();
        aim();
        zoominout();
        dispersion();

        toggle_mouse();

    }

    public void toggle_mouse()
    {
        if (bot)
        { return; }
        if (require_rmb_to_aim)
        { return; }

        // Escape frees the cursor; a mouse click locks it again unless the settings screen is
        // open.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Cursor.lockState = CursorLockMode.None;
        }
        if (Input.GetKeyDown(KeyCode.Mouse0) || Input.GetKeyDown(KeyCode.Mouse1))
        {
            if (!settings_script.settings_active)
            {
                Cursor.lockState = CursorLockMode.Locked;
            }
        }
    }

    public void firing()
    {
        if (bot)
        { return; }

        // Holding the button fires only once per press, because fire clears released_trigger until
        // the button is let go.
        if (!released_trigger)
        { return; }

        if (Input.GetKey(KeyCode.Mouse0))
        {
            fire();
        }
    }
    public void fire()
    {
        if (!cooled_down)
        { return; }
        // The cooldown is set up before anything else, so overlapping calls during reload return
        // at the cooled_down check.
        Invoke("cool_down", reload_time);
        cooled_down = false;
        released_trigger = false;


        sound.volume = AAA.sfx_vol;
        sound.Play();
        // Other clients get the sound by RPC with its clip name, position and minimum distance.
        enbl_ctrls.view.RPC("PLAY_SOUND", RpcTarget.Others, sound.clip.name, transform.position.x, transform.position.y, transform.position.z, (int)sound.minDistance, false);

        if (reload_bars)
        {
            reload_bars.reload(reload_time);
        }
        if (reload_text)
        {
            reload_text.reload(reload_time);
        }
        // One networked bullet fake per trigger pull; the damaging pellets are created locally by
        // spawn_bullet.
        PhotonNetwork.Instantiate("bullet fake", shot_loc.transform.position, shot_loc.transform.rotation);

        for (int i = 0; i < shots_per_burst; i++)
        {
            // Pellets are spread over time, e.g. 3 pellets at 0.1 s spacing fire at 0, 0.1 and 0.2
            // s.
            Invoke("spawn_bullet", i*pellet_cooldown);
        }

    }

    public void spawn_bullet()
        {

        GameObject go = Instantiate(bullet, shot_loc.transform.position, shot_loc.transform.rotation, shot_loc.transform);
        // Each pellet is turned by a random amount within plus or minus half the current spread on
        // its x and y axes, e.g. spread 4 gives up to 2 degrees each way.
        go.transform.Rotate(new Vector3(Random.Range(-current_inaccuracy*0.5f, current_inaccuracy*0.5f), Random.Range(-current_inaccuracy * 0.5f, current_inaccuracy * 0.5f)));
        go.GetComponent<bullet_script>().trail_size = bullet_size;
        go.GetComponent<bullet_script>().damage = damage;
        go.GetComponent<bullet_script>().pen = pen;
        go.GetComponent<bullet_script>().isFake = false;
        if (!bot)
        { go.GetComponent<bullet_script>().play_hitsound = true; }

        if (crosshair)
        { crosshair.bloom();  }

        // Recoil builds per pellet and is worked off by the decay in aim.
        current_recoil += recoil_amt;
    }

    public void cool_down()
    {
        cooled_down = true;
    }

    public void check_release_trigger()
    {
        if(!Input.GetKey(KeyCode.Mouse0))
        {
            released_trigger = true;
        }
    }

    public void zoominout()
    {
        if (bot)
        { return; }

        if (Input.GetKeyDown(KeyCode.LeftShift) || Input.GetKeyDown(KeyCode.Mouse1))
        {
            
            // Scope state is read from the field of view itself: equal to ogfov means unscoped. A
            // zoom of 0 becomes 4, so ogfov 60 scopes to 15 with sensitivity 0.25.
            if(guncam.fieldOfView == ogfov)
            {
                if(zoom == 0)
                { zoom = 4; }
                guncam.fieldOfView = ogfov/zoom;
                scope_sens = 1f/zoom;
                scope_vignette.SetActive(true);
            }
            else
            {
                guncam.fieldOfView = ogfov;
                scope_sens = 1f;
                scope_vignette.SetActive(false);
            }
        }

        if(Input.mouseScrollDelta.y != 0f && guncam.fieldOfView != ogfov )
        {
            // Scroll scales the scoped view by 10% of its current value per notch, e.g. 15 becomes
            // 13.5 on one notch in. When the result exceeds 60 a step worked from the new value is
            // added back, e.g. 56 with one notch out becomes 61.6, then 55.44.
            guncam.fieldOfView -= Input.mouseScrollDelta.y * guncam.fieldOfView * 0.1f;
            if(guncam.fieldOfView > 60)
            { guncam.fieldOfView += Input.mouseScrollDelta.y * guncam.fieldOfView * 0.1f; }
        }
    }

    public void aim()
    {
        // Players first re-point at the camera target; bots are moved to the muzzle so LookAt
        // works from there.
        lookat_mouse();

        if (bot)
        { transform.position = shot_loc.transform.position; }


        transform.LookAt(AIM_AT);
        player_aim_inputs();

        nonlocal_cam_aim_setDesiredAim();

        if (current_recoil > 0)
        {
            // Recoil shrinks by 99% of itself per second plus 5 degrees per second, e.g. 10 at a
            // 0.02 s frame becomes 9.702. Any non-positive value resets to 0.
            current_recoil -= current_recoil * 0.99f * Time.deltaTime;
            current_recoil -= 5f * Time.deltaTime;
        }
        else
        {
            current_recoil = 0;
        }

        // The pitch sign differs between local and world camera aim.
        if (local_cam_aim)
        { transform.localRotation = Quaternion.Euler(-updown - current_recoil, angleInDegrees, 0); }
        else
        { transform.localRotation = Quaternion.Euler(updown + current_recoil, angleInDegrees, 0); }

        check_right_or_left();

        float prevY;
        if (azimuth_and_elevation_same_obj)
        {
            prevY = obj_vertical.transform.localEulerAngles.y;
            float prevX = obj_vertical.transform.localEulerAngles.x;
            // The single part turns toward this transform's rotation by at most vertical_traverse
            // degrees per second, with roll zeroed.
            obj_vertical.transform.rotation = Quaternion.RotateTowards(obj_vertical.transform.rotation, transform.rotation, vertical_traverse * Time.deltaTime);
            Vector3 v = obj_vertical.transform.localEulerAngles;
            v.z = 0;
            obj_vertical.transform.localEulerAngles = v;
            // Any turn above 0.05 degrees this frame counts as movement and raises spread.
            if ((Mathf.Abs(prevX - obj_vertical.transform.localEulerAngles.x) > 0.05f || Mathf.Abs(prevY - obj_vertical.transform.localEulerAngles.y) > 0.05f))
            { create_spread(); }

        }
        else
        {
            float prevX = obj_vertical.transform.localEulerAngles.x;
            prevY = obj_horizontal.transform.localEulerAngles.y;


            obj_vertical.transform.rotation = Quaternion.RotateTowards(obj_vertical.transform.rotation, transform.rotation, vertical_traverse * Time.deltaTime);
            Vector3 v1 = obj_vertical.transform.localEulerAngles;
            v1.y = 0;
            v1.z = 0;
            // The split case keeps only pitch on the elevation part and only yaw on the azimuth
            // part, each limited by its own traverse speed.
            obj_vertical.transform.localEulerAngles = v1;


            obj_horizontal.transform.rotation = Quaternion.RotateTowards(obj_horizontal.transform.rotation, transform.rotation, horizontal_traverse * Time.deltaTime);
            Vector3 v2 = obj_horizontal.transform.localEulerAngles;
            v2.x = 0;
            v2.z = 0;
            obj_horizontal.transform.localEulerAngles = v2;

            if ((Mathf.Abs(prevX - obj_vertical.transform.localEulerAngles.x) > 0.05f || Mathf.Abs(prevY - obj_horizontal.transform.localEulerAngles.y) > 0.05f))
            { create_spread(); }
        }

        // The rotation is rewritten after the turret parts move, so the camera follows the
        // player's aim and not the slower turret.
        if (local_cam_aim)
        { transform.localRotation = Quaternion.Euler(-updown - current_recoil, angleInDegrees, 0); }
        else
        { transform.rotation = Quaternion.Euler(-camupdown - current_recoil, camangle, 0); }









        if (bot)
        { return; }

        if (sight_loc)
        { transform.position = sight_loc.transform.position; }



        // A sight that is this object goes back to its remembered local position, overriding the
        // sight_loc copy above.
        if (using_ogpos)
        { transform.localPosition = og_pos; }


        // Third person applies only when unscoped; distance 0 becomes 7 and height 0 becomes 1.
        if (third_person_view && guncam.fieldOfView == ogfov)
        {
            if (cam_distance == 0)
            { cam_distance = 7; }
            if (cam_height == 0)
            { cam_height = 1; }

            transform.position += transform.up * cam_height;

            if (ignore_cam_raycast)
            {
                transform.position -= transform.forward * cam_distance;
            }
            else
            {
                RaycastHit hit;
                // Unless obstruction is ignored, a ray behind the camera stops it at the first
                // hit, moved 0.1 units back toward the gun.
                if (Physics.Raycast(transform.position, -transform.forward, out hit, cam_distance))
                {
                    transform.position = hit.point;
                    transform.position += transform.forward * 0.1f;
                }
                else
                {
                    transform.position -= transform.forward * cam_distance;
                }
            }
        }
    }

    /// <summary>
    /// Moves from by whole turns until it lies within 360 of to, e.g. 725 against 0 becomes 365
    /// then 5, and -400 becomes -40.
    /// </summary>
    public float plusminus360to(float from, float to)
    {
        if (Mathf.Abs(from - to) <= 360f)
        {
            return from;
        }
        if (from - to >= 360f)
        {
            return plusminus360to(from - 360f, to);
        }
        return plusminus360to(from + 360f, to);
    }

    public void lookat_mouse()
    {
        if (bot)
        { return; }

        transform.rotation = Quaternion.Euler(-camupdown - current_recoil, camangle, 0);
        AIM_AT = transform.position + transform.forward;
        RaycastHit hit;
        // The ray follows the main camera's forward for up to 1000 units; on a hit the aim point
        // becomes the hit point, otherwise it stays one unit ahead.
        if (Physics.Raycast(transform.position, Camera.main.transform.forward, out hit, 1000f))
        {
            transform.position = shot_loc.transform.position;
            AIM_AT = hit.point;
        }


    }

    public void player_aim_inputs()
    {
        if (bot)
        { return; }

        // Mouse deltas are scaled by scope sensitivity and the saved mouse sensitivity, and zeroed
        // while settings are open.
        float rotater = Input.GetAxis("Mouse X") * scope_sens * AAA.mouse_sens;
        float pitch = Input.GetAxis("Mouse Y") * scope_sens * AAA.mouse_sens;

        if (settings_script.settings_active)
        {
            rotater = 0;
            pitch = 0;
        }

        if (local_cam_aim)
        {
            angleInDegrees += rotater;
            updown += pitch;

            // Local aim accumulates angles and wraps them; world aim accumulates camera angles
            // with pitch held within plus or minus 90.
            angleInDegrees = plusminus360to(angleInDegrees, 0f);
            updown = plusminus360to(updown, 0f);
        }
        else
        {
            camangle += rotater;
            camupdown += pitch;

            if (Mathf.Abs(camupdown) > 90f)
            {
                camupdown = Mathf.Sign(camupdown) * 90f;
            }
        }



        // A side_bounds of 360 means free traverse; otherwise yaw is clamped, e.g. bounds 30 turns
        // -45 into -30. Pitch is always clamped to vertical_bounds.
        if (side_bounds != 360 && Mathf.Abs(angleInDegrees) > side_bounds)
        {
            angleInDegrees = Mathf.Sign(angleInDegrees) * side_bounds;
        }

        if (Mathf.Abs(updown) > vertical_bounds)
        {
            updown = Mathf.Sign(updown) * vertical_bounds;
        }
    }
    public void nonlocal_cam_aim_setDesiredAim()
    {
        if (local_cam_aim)
        { return; }

        // Local Euler angles in 0..360 are mapped to -180..180, and the stored angles move toward
        // them by at most 1 degree per call.
        if (transform.localEulerAngles.y > 180f)
        {
            angleInDegrees = Mathf.MoveTowardsAngle(angleInDegrees, transform.localEulerAngles.y - 360f, 1f);
        }
        else
        {
            angleInDegrees = Mathf.MoveTowardsAngle(angleInDegrees, transform.localEulerAngles.y, 1f);
        }

        if (transform.localEulerAngles.x > 180f)
        {
            updown = Mathf.MoveTowards(updown, transform.localEulerAngles.x - 360f, 1f);
        }
        else
        {
            updown = Mathf.MoveTowards(updown, transform.localEulerAngles.x, 1f);
        }
    }


    public void unjitter_cam()
    {
        if(bot)
        { return; }

        if (local_cam_aim)
        { transform.localRotation = Quaternion.Euler(-updown - current_recoil, angleInDegrees, 0); }
        else
        { transform.rotation = Quaternion.Euler(-camupdown - current_recoil, camangle, 0); }

        // Re-applies rotation and sight position without the obstruction raycast.
        transform.position = sight_loc.transform.position;

        if (third_person_view && guncam.fieldOfView == ogfov)
        {
            transform.position -= transform.forward * cam_distance;
            transform.position += transform.up * cam_height;
        }
    }

    public void create_spread()
    {
        float diff = max_inaccuracy - inaccuracy;
        // While the turret moves, spread grows by twice the spread range per second, e.g. min 1
        // and max 5 give 8 per second.
        current_inaccuracy += diff * 2f * Time.deltaTime;
    }
    public void dispersion()
    {
        float diff = max_inaccuracy - inaccuracy;
        // Spread settles back over aim_time, e.g. range 4 and aim_time 2 take 2 seconds to fall
        // from 5 to 1; it is then clamped between inaccuracy and max_inaccuracy.
        diff /= aim_time;
        current_inaccuracy -= diff * Time.deltaTime;

        if (current_inaccuracy < inaccuracy )
        {
            current_inaccuracy = inaccuracy;
        }
        if (current_inaccuracy > max_inaccuracy )
        {
            current_inaccuracy = max_inaccuracy;
        }
    }

    public void check_right_or_left()
    {
        Vector3 v = (AIM_AT - transform.position);
        // to_right is true when AIM_AT lies on this transform's right side.
        to_right = Vector3.Dot(v, transform.right) > 0;

        if (local_cam_aim)
        { transform.localRotation = Quaternion.Euler(-updown - current_recoil, angleInDegrees, 0); }
        else
        { transform.localRotation = Quaternion.Euler(updown + current_recoil, angleInDegrees, 0);  }
    }




    public void aim2()
    {
        // Applies input before re-pointing, the reverse of the order inside aim.
        player_aim_inputs();
        lookat_mouse();
    }

}
