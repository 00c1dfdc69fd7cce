/*
 * Aims and fires a bot's gun at the nearest opposing target. Start begins three self-rescheduling
 * timers. find_new_target picks the closest opponent within 500 units. check_partial_cover probes
 * offsets around that opponent for a visible spot. shoot_target fires when a spot was found and
 * the target is in front. Update feeds the target position plus that offset to the gun as its aim
 * point. An offset_up of 100 means no spot was found and blocks both aiming and firing. Targeting,
 * cover probing and firing run only when the first turret's view is owned or the game is offline.
 */
using UnityEngine;

public class bot_gunner : MonoBehaviour
{
    public bool enemy;
    [HideInInspector]
    public gun_script gun;
    public GameObject targeting;
    [HideInInspector]
    public int max_range;
    public float offset_right;
    public float offset_up;
    // Start is called before the first frame update
    void Start()
    {
        max_range = 500;
        // Stored squared (250000) so it compares directly with SqrMagnitude; the raycast takes its
        // square root.
        max_range *= max_range;
        gun = GetComponent<gun_script>();
        // The first shoot_target and check_partial_cover calls have no target yet, so they only
        // reschedule themselves.
        shoot_target();
        find_new_target();
        check_partial_cover();
    }

    // Update is called once per frame
    void Update()
    {
        aimat_taget();
    }

    public void find_new_target()
    {
        if(!isNotMine() || !Photon.Pun.PhotonNetwork.IsConnected)
        {
            targeting = null;
            GameObject closest_so_far = null;
            // Starting at max_range limits the pick to within 500 units; if nothing is closer,
            // targeting stays null.
            float distance = max_range;
            if (enemy)
            {
                for (int i = 0; i < enable_controls.FRIENDLY_TANKS.Count; i++)
                {
                    float dist = Vector3.SqrMagnitude(transform.position - enable_controls.FRIENDLY_TANKS[i].transform.position);
                    if (dist < distance)
                    {
                        distance = dist;
                        closest_so_far = enable_controls.FRIENDLY_TANKS[i].gameObject;
                    }
                }
            }
            else
            {
                for (int i = 0; i < enable_controls.RED_TANKS.Count; i++)
                {
                    float dist = Vector3.SqrMagnitude(transform.position - enable_controls.RED_TANKS[i].transform.position);
                    if (dist < distance)
                    {
                        distance = dist;
                        closest_so_far = enable_controls.RED_TANKS[i].gameObject;
                    }
                }
                // Friendly bots also consider everyone in ALL_PEOPLE, skipping null or destroyed
                // entries; enemy bots only consider friendly tanks.
                for (int i = 0; i < enable_controls.ALL_PEOPLE.Length; i++)
                {
                    if (enable_controls.ALL_PEOPLE[i])
                    {
                        float dist = Vector3.SqrMagnitude(transform.position - enable_controls.ALL_PEOPLE[i].transform.position);
                        if (dist < distance)
                        {
                            distance = dist;
                            closest_so_far = enable_controls.ALL_PEOPLE[i].gameObject;
                        }
                    }
                }
            }
            if (closest_so_far)
            {
                targeting = closest_so_far;
            }
            // A new target has its cover checked right away rather than waiting for the next cover
            // timer.
            if (targeting)
                check_partial_cover();
        }
        // Reschedules every 5–9 s (integer range) on every client, whether or not it owns the bot.
        Invoke("find_new_target", Random.Range(5, 10));
    }

    public void aimat_taget()
    {
        if (isNotMine() && Photon.Pun.PhotonNetwork.IsConnected)
            return;
        if (!targeting)
            return;
        if (offset_up == 100)
            return;
        gun.AIM_AT = targeting.transform.position + offset_right * gun.shot_loc.transform.right + offset_up * gun.shot_loc.transform.up;
    }

    public void shoot_target()
    {
        if (!isNotMine() || !Photon.Pun.PhotonNetwork.IsConnected)
        {
            // A positive dot product means the target is less than 90° off the muzzle's forward
            // direction.
            if (targeting && offset_up != 100 && Vector3.Dot(gun.shot_loc.transform.forward, targeting.transform.position - gun.shot_loc.transform.position) > 0)
            {
                gun.fire();
            }
        }
        // The next shot comes after 1–2 times reload_time; for example, a 4 s reload gives a gap
        // of 4–8 s.
        Invoke("shoot_target", gun.reload_time * Random.Range(1f, 2));
    }

    public bool isNotMine()
    {
        // Ownership is taken from the first turret's PhotonView.
        return !gun.turret_views[0].IsMine;
    }

    public void check_partial_cover()
    {
        // Starts from the no-line marker. If none of the probes hits, it stays at 100 and aiming
        // and firing pause until the next check.
        offset_up = 100;
        if(!isNotMine() || !Photon.Pun.PhotonNetwork.IsConnected)
        {
            if (targeting)
            {
                // Probes the centre first, then points 0.5–1.5 up, then 0.5–3 to the right, then
                // 0.5–3 to the left. The first offset whose ray hits an hp_script or person_script
                // sets the offsets and ends the chain.
                if (!raycast_offset(0, 0))
                    if (!raycast_offset(0, 0.5f))
                        if (!raycast_offset(0, 0.75f))
                            if (!raycast_offset(0, 1))
                                if (!raycast_offset(0, 1.5f))
                                    if (!raycast_offset(0.5f, 0))
                                        if (!raycast_offset(1, 0))
                                            if (!raycast_offset(1.5f, 0))
                                                if (!raycast_offset(2f, 0))
                                                    if (!raycast_offset(3, 0))
                                                        if (!raycast_offset(-0.5f, 0))
                                                            if (!raycast_offset(-1, 0))
                                                                if (!raycast_offset(-1.5f, 0))
                                                                    if (!raycast_offset(-2f, 0))
                                                                        raycast_offset(-3, 0);
            }
        }
        // Repeats every 1–5 s (float range).
        Invoke("check_partial_cover", Random.Range(1f, 5));
    }

    public bool raycast_offset(float right, float up)
    {
        if (!targeting)
            return false;
        RaycastHit hit;
        // Casts from the muzzle toward the offset point, with a length of 500.
        bool success = Physics.Raycast(gun.shot_loc.transform.position, targeting.transform.position + right * gun.shot_loc.transform.right + up * gun.shot_loc.transform.up - gun.shot_loc.transform.position, out hit, Mathf.Sqrt(max_range));
        hp_script guy = null;
        person_script person = null;
        if (success)
        {
            // Searches up the hierarchy and then down for an hp_script, so hits on parent or child
            // colliders both count.
            guy = hit.transform.GetComponentInParent<hp_script>();
            if (!guy)
                guy = hit.transform.GetComponentInChildren<hp_script>();
            person = hit.transform.GetComponent<person_script>();
            if (guy)
            {
                offset_right = right;
                offset_up = up;
            }
            if (person)
            {
                offset_right = right;
                offset_up = up;
            }
        }
        // The Unity object converts to bool, so this returns true when a person or hp_script was
        // hit.
        if (person)
            return person;
        else
            return guy;
    }
}
