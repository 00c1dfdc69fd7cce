/*
 * Steers an AI tank by writing forward and turn inputs into its tank_driving_script. new_waypoint
 * picks the nearest opposing tank. choose_waypoint_pos proposes a point at a random flanking angle
 * toward it, and check_waypoint_pos either accepts the point or asks for another. Update drives
 * toward the destination, turns toward the gunner's target when stopped, and rights the tank when
 * flipped. That logic runs only for the owning client or when offline, and self-rescheduling
 * timers whose rates depend on type handle stops and new waypoints.
 */
using System.Collections.Generic;
using UnityEngine;
using Photon.Pun;

public class bot_driver : MonoBehaviour
{
    [HideInInspector]
    public tank_driving_script driving;
    [HideInInspector]
    public PhotonView view;
    [HideInInspector]
    public bot_gunner gunner;
    public bool enemy;
    public int type;
    public bool TD;
    public bool isDriving;
    [HideInInspector]
    public Vector3 destination;
    /// <summary>
    /// Heading tolerance in degrees when facing a target: a random 0–29 per bot, or 3 for TD.
    /// </summary>
    int angleamt;
    public GameObject testank;
    bool checking_reorient;
    public waypoint_contact waypoint;
    tank_stats target;
    float dist_waypoint;
    /// <summary>
    /// Half-width of the random angle around the direct line to the target. Type 0 gets 90, type 1
    /// gets 60, type 2 gets 30, and any other type keeps 0.
    /// </summary>
    int flank_angle;
    /// <summary>
    /// Scales waypoint distance. It drops by 0.1 on every attempt and wraps back to 1 at 0.1, so
    /// repeated retries try shorter points.
    /// </summary>
    float dist_mult;
    // Start is called before the first frame update
    void Start()
    {
        driving = GetComponentInParent<tank_driving_script>();
        view = GetComponentInParent<tank_stats>().GetComponent<PhotonView>();
        gunner = GetComponent<bot_gunner>();
        isDriving = false;
        angleamt = Random.Range(0, 30);
        if (TD)
            angleamt = 3;
        checking_reorient = false;
        if(type == 0)
        {
            flank_angle = 90;
        }
        else if (type == 1)
        {
            flank_angle = 60;
        }
        else if (type == 2)
        {
            flank_angle = 30;
        }
        new_waypoint();
        occasional_stop();
    }

    public void drivetoplayer()
    {
        start_drive_to(testank);
    }

    /// <summary>
    /// Reschedules itself every 20-40 s for type 0 and every 5-15 s for type 1; other types stop
    /// only once.
    /// </summary>
    public void occasional_stop()
    {
        // Only the owner clears inputs, but the rescheduling happens on every client.
        if (view.IsMine)
            stop_driving();
        if (type == 0)
        {
            Invoke("occasional_stop", Random.Range(20, 40));
        }
        else if (type == 1)
        {
            Invoke("occasional_stop", Random.Range(5, 15));
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Puts the destination at the tank's own height so the angle and distance checks in drive
        // ignore height differences.
        destination.y = view.transform.position.y;
        if (view.IsMine || !PhotonNetwork.IsConnected)
        {
            drive();
            turn_towards_target();
            reorient();
            // Type 0 bots pick a new waypoint once within 4 units of the current one; other types
            // rely on their timer or keep the current waypoint.
            if (Vector3.SqrMagnitude(transform.position - waypoint.waypoint_pos) < 4 * 4 && type == 0)
                new_waypoint();
        }
        waypoint.transform.position = destination;
    }

    public void start_drive_to(GameObject to_gameobject)
    {
        start_drive_to(to_gameobject.transform.position);
    }

    public void start_drive_to(Vector3 new_destination)
    {
        isDriving = true;
        destination = new_destination;
    }

    public void stop_driving()
    {
        isDriving = false;
        set_inputs(0, 0);
    }

    public void drive()
    {
        if (!isDriving)
            return;
        // This is a squared distance, so the checks below compare against squares: 4 means 2 units
        // and 6*6 means 6 units.
        float distance = Vector3.SqrMagnitude(destination - view.transform.position);
        if(gunner.targeting)
        {
            // Types 1 and 2 halt within 10 units of their target and turn to face it; type 0 keeps
            // driving.
            if ((type == 1 || type == 2) && Vector3.SqrMagnitude(view.transform.position - gunner.targeting.transform.position) < 10 * 10)
            {
                stop_driving();
                turn_towards_target();
                return;
            }
        }
        // The bot has arrived when it is within 2 units and moving slower than 10% of top speed.
        if (distance < 4 && driving.vel.magnitude/driving.max_speed < 0.1)
        {
            stop_driving();
            return;
        }
        float angle = Vector3.Angle(view.transform.forward, destination - view.transform.position);
        // A positive dot with transform.right means the destination is on the right, which maps to
        // turn input +1.
        float side = Vector3.Dot((destination - view.transform.position), view.transform.right);
        // Heading error falls into three bands. Under 5° the bot drives straight, reversing to
        // brake when within 6 units above half speed, and coasting when within 4 units. Between 5°
        // and 30° it drives while turning. Beyond 30° it turns in place.
        if (angle < 5)
        {
            set_inputs(1, 0);
            if (distance < (6*6) && driving.vel.magnitude/driving.max_speed > 0.5)
            {
                set_inputs(-1, 0);
            }
            if(distance < (4*4) && driving.vel.magnitude / driving.max_speed > 0.1)
            {
                set_inputs(0, 0);
                return;
            }
        }
        else if (angle < 30)
        {
            if (side > 0)
            {
                set_inputs(1, 1);
            }
            if (side < 0)
            {
                set_inputs(1, -1);
                return;
            }
        }
        else
        {
            if (side > 0)
            {
                set_inputs(0, 1);
            }
            if (side < 0)
            {
                set_inputs(0, -1);
            }
        }

    }

    public void set_inputs(int forward, int sideways)
    {
        driving.forward_input = forward;
        driving.side_input = sideways;
    }

    public void turn_towards_target()
    {
        if (isDriving)
            return;

        // With no gunner or no target, inputs are cleared so a stopped bot stays still.
        if (!gunner || !gunner.targeting)
        {
            set_inputs(0, 0);
            return;
        }
        // Turns toward the side the target is on, and stops once facing it.
        float side = Vector3.Dot((gunner.targeting.transform.position - view.transform.position), view.transform.right);
        // With angleamt 10, a target 20° off makes the bot keep turning in place, while one 8° off
        // makes it stop.
        if (Vector3.Angle(view.transform.forward, gunner.targeting.transform.position - view.transform.position) > angleamt)
        {
            if (side > 0)
            {
                set_inputs(0, 1);
            }
            if (side < 0)
            {
                set_inputs(0, -1);
            }
            return;
        }
        set_inputs(0, 0);
    }

    public void reorient()
    {
        // checking_reorient allows only one delayed check to be pending at a time.
        if(driving.flipped_over && !checking_reorient)
        {
            checking_reorient = true;
            Invoke("really_reorient", 5f);
        }
    }

    public void really_reorient()
    {
        // The bot only rights itself if it is still flipped after the 5 s delay.
        if (driving.flipped_over)
            driving.start_reorienting();
        checking_reorient = false;
    }

    public void new_waypoint()
    {
        if (view.IsMine || !PhotonNetwork.IsConnected)
        {
            target = null;
            List<tank_stats> opponents = enable_controls.FRIENDLY_TANKS;
            if (enemy)
            {
                // With an empty opposing list the method returns before the Invoke at the end, so
                // this call schedules no further picks.
                if (enable_controls.FRIENDLY_TANKS.Count <= 0)
                    return;
                else
                {
                    // A random opponent is the starting candidate, and the loop below replaces it
                    // with the nearest one; the random pick only decides ties.
                    target = enable_controls.FRIENDLY_TANKS[Random.Range(0, enable_controls.FRIENDLY_TANKS.Count)];
                    opponents = enable_controls.FRIENDLY_TANKS;
                }
            }
            else
            {
                if (enable_controls.RED_TANKS.Count <= 0)
                    return;
                else
                {
                    target = enable_controls.RED_TANKS[Random.Range(0, enable_controls.RED_TANKS.Count)];
                    opponents = enable_controls.RED_TANKS;
                }
            }
            for(int i = 0;i < opponents.Count; i++)
            {
                float dist_to_them = Vector3.SqrMagnitude(driving.stats.transform.position - opponents[i].transform.position);
                float dist_current = Vector3.SqrMagnitude(driving.stats.transform.position - target.transform.position);
                if (dist_to_them < dist_current)
                {
                    target = opponents[i];
                }
            }
            choose_waypoint_pos();
        }
        waypoint.enabled = false;
        if (type == 0)
        {
            // Type 0 re-picks every 20–89 s and type 1 every 10–19 s (integer Random.Range
            // excludes the max); other types stop after this.
            Invoke("new_waypoint", Random.Range(20, 90));
        }
        else if(type == 1)
        {
            Invoke("new_waypoint", Random.Range(10, 20));
        }
    }

    public void choose_waypoint_pos()
    {
        // confirm_waypoint_pos leaves this at 0, so the next attempt uses 1. Each retry lowers it
        // through 0.9, 0.8 … 0.2, and reaching 0.1 wraps it back to 1.
        dist_mult -= 0.1f;
        if (dist_mult <= 0.1f)
            dist_mult = 1;
        Vector3 dir_to_tank = target.transform.position-driving.stats.transform.position;
        // Rotates the direction to the target about the vertical axis by a whole number of degrees
        // in [-flank_angle, flank_angle).
        Vector3 rotated_towards_tank = Quaternion.AngleAxis(Random.Range(-flank_angle, flank_angle), Vector3.up) * dir_to_tank;
        // The distance is 10–99 units times dist_mult; for example, 50 at 0.8 gives 40.
        dist_waypoint = Random.Range(10, 100)*dist_mult;
        Vector3 waypoint_pos = rotated_towards_tank.normalized * dist_waypoint + driving.stats.transform.position;
        waypoint.transform.position = waypoint_pos - Vector3.up * 100;
        RaycastHit hit;
        // Casts down 200 units from 100 above the point to snap it onto the surface; if nothing is
        // hit, the unsnapped point is kept.
        if(Physics.Raycast(waypoint_pos + Vector3.up * 100, Vector3.down, out hit, 200))
        {
            waypoint_pos = hit.point;
        }
        waypoint.waypoint_pos = waypoint_pos;
        waypoint.enabled = true;
        // Validation runs 0.1 s later in check_waypoint_pos, which either confirms the point or
        // calls back here for another attempt.
        Invoke("check_waypoint_pos", 0.1f);
    }

    public void check_waypoint_pos()
    {
        if(waypoint.colliding)
        {
            choose_waypoint_pos();
            return;
        }
        RaycastHit hit_to_waypoint;
        // A line-of-sight ray toward the point that skips the ARMOR and Ignore Raycast layers and
        // stops at dist_waypoint. Hitting terrain or the waypoint marker still counts as clear,
        // any other hit rejects the point, and no hit confirms it.
        if (Physics.Raycast(driving.stats.transform.position, waypoint.waypoint_pos - driving.stats.transform.position, out hit_to_waypoint, dist_waypoint, ~LayerMask.GetMask("ARMOR", "Ignore Raycast")))
        {
            if(hit_to_waypoint.collider.GetComponent<Terrain>() || hit_to_waypoint.collider.GetComponent<waypoint_contact>())
            {
                confirm_waypoint_pos();
                return;
            }
            else
            {
                choose_waypoint_pos();
                return;
            }
        }
        confirm_waypoint_pos();
    }

    public void confirm_waypoint_pos()
    {
        start_drive_to(waypoint.waypoint_pos);
        // Zero makes the next choose_waypoint_pos start again at full distance.
        dist_mult = 0;
    }
}
