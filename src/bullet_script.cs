/*
 * Resolves a shot instantly with one raycast in Start, draws a fading tracer from muzzle to
 * impact, and spawns a flash. On armor it rolls penetration against the angle-adjusted thickness.
 * A penetration damages the hit hp_script both locally and by RPC, leaves a bullet hole and adds
 * score; a failure wears the plate and plays ricochet feedback. An owned fake copy skips the
 * raycast and stays invisible, while other fake copies draw and roll but apply no damage or sound.
 * Each bullet deletes itself after 1 s.
 */
using UnityEngine;
using Photon.Pun;

public class bullet_script : MonoBehaviour
{
    public float damage;
    public float pen;
    public GameObject bang;
    public bool isFake;
    public Vector3 start_pos;
    public Vector3 end_pos;
    public float trail_size;
    public LineRenderer line;
    [HideInInspector]
    public float linealpha;
    [HideInInspector]
    public float grayness;
    public bool play_hitsound;
    // Start is called before the first frame update
    void Start()
    {
        Invoke("delete_this", 1f);
        if (!line)
        {
            line = GetComponent<LineRenderer>();
        }
        start_pos = transform.position;
        linealpha = 0.75f;
        if (trail_size == 0)
        {
            trail_size = 0.1f;
        }
        // The owner's fake copy skips the raycast, tracer and flash entirely.
        if (isFake && GetComponent<PhotonView>().IsMine)
        {
            linealpha = 0;
            return;
        }
        RaycastHit hit;
        bool success = Physics.Raycast(transform.position, transform.forward, out hit, 10000);
        if (success && hit.collider && hit.collider.GetComponent<armor>())
        {
            end_pos = hit.point;
            float angle = Vector3.Angle(hit.normal, -transform.forward);
            float thickness_straight = hit.collider.GetComponent<armor>().thickness;
            // Effective thickness is plate thickness divided by the cosine of the impact angle;
            // for example, 100 mm hit at 60° counts as 200 mm.
            float thickness_as_concluded = thickness_straight / Mathf.Cos(Mathf.Deg2Rad * angle);
            // Penetration chance is pen divided by effective thickness, so pen 150 against 200 mm
            // gives 75%. Pen at or above the thickness always penetrates, and a thickness at or
            // below zero always lets the shot through.
            if (thickness_as_concluded <= 0 || pen / thickness_as_concluded >= Random.Range(0f, 1f))
            {
                print("penned" + thickness_as_concluded.ToString() + "mm");
                if (!isFake)
                {
                    // Track hits from rounds under 100 damage deal half damage, truncated; for
                    // example, 45 becomes 22.
                    if (hit.collider.GetComponent<armor>().isTrack && damage < 100)
                        damage = (int)(damage / 2);
                    // Other clients get a buffered RPC so players who join later also apply it;
                    // this client applies the damage directly.
                    hit.transform.GetComponentInParent<hp_script>().view.RPC("take_damage", RpcTarget.OthersBuffered, (int)damage);
                    hit.transform.GetComponentInParent<hp_script>().take_damage((int)damage);
                    if (play_hitsound)
                    {
                        HIT_MARKER.PLAY();
                        // Score gains damage/10 on a penetration and damage/33 on a bounce; DAMAGE
                        // only counts penetrations.
                        AAA.SCORE += damage / 10f;
                        AAA.DAMAGE += (int)damage;
                    }
                    GameObject hole = Instantiate(Resources.Load<GameObject>("bullet hole"), hit.point, Quaternion.LookRotation(hit.normal, Vector3.up));
                    hole.transform.forward = hit.normal;
                    // Moves the hole back 0.02 units along the shot so it sits just in front of
                    // the plate surface.
                    hole.transform.position = hole.transform.position - transform.forward * 0.02f;
                    hole.transform.localScale = Vector3.one * trail_size * 1.4f;
                    hole.transform.parent = hit.collider.transform;
                    // The collider name and local position let other clients recreate the hole on
                    // the matching part.
                    hit.transform.GetComponentInParent<hp_script>().view.RPC("spawn_bullet_hole", RpcTarget.Others, hit.collider.name, hole.transform.localPosition, hole.transform.forward, trail_size * 1.4f);
                }
            }
            else
            {
                //ricochet sound
                hit.collider.GetComponent<armor>().thickness -= damage * 0.05f;
                // Each bounce wears the plate by 5% of damage, fake copies included; 40 damage
                // removes 2 mm.
                print(hit.collider.name + " now at " + hit.collider.GetComponent<armor>().thickness.ToString());
                if (!isFake)
                {
                    bool skip_sound = false;
                    string to_play = "ricochet";
                    // Light ricochets under 10 damage play their sound only 20% of the time.
                    if (damage < 10)
                    {
                        to_play = "ricochet light";
                        if (Random.Range(0f, 1f) > 0.2f)
                        {
                            skip_sound = true;
                        }
                    }
                    if (!skip_sound)
                    {
                        FindObjectOfType<enable_controls>().view.RPC("PLAY_SOUND", RpcTarget.All, to_play, end_pos.x, end_pos.y, end_pos.z, 15, false);
                        // When not connected, the sound is also played by calling PLAY_SOUND
                        // directly.
                        if (!PhotonNetwork.IsConnected)
                        {
                            FindObjectOfType<enable_controls>().PLAY_SOUND(to_play, end_pos.x, end_pos.y, end_pos.z, 15, false);
                        }
                    }
                    if (play_hitsound)
                    {
                        HIT_MARKER.BOUNCE_PLAY();
                        AAA.SCORE += damage / 33f;
                    }
                    tank_stats st = hit.transform.GetComponentInParent<tank_stats>();
                    // The bounce flash only shows when the hit tank has its gunner or driver
                    // control object active on this client.
                    if (st && ((st.GUNNER_CTRLS != null && st.GUNNER_CTRLS.activeSelf) ||
                        (st.DRIVER_CTRLS != null && st.DRIVER_CTRLS.activeSelf)))
                    {
                        TAKING_DAMAGE.TAKE_BOUNCE(damage);
                    }
                }
            }
        }
        else
        {
            // A miss draws the tracer 1000 units ahead; a hit on anything without armor ends the
            // tracer at the hit point.
            end_pos = transform.position + transform.forward * 1000;
            if (success)
            {
                end_pos = hit.point;
            }
        }
        line.positionCount = 2;
        line.SetPositions(new Vector3[] { start_pos, end_pos });
        line.widthMultiplier = trail_size;
        grayness = Random.Range(0.5f, 1f);
        // The flash is spawned under the bullet's parent, and the bullet then unparents itself.
        GameObject spawned_bang = Instantiate(bang, transform.parent);
        spawned_bang.transform.position = transform.position;
        spawned_bang.GetComponent<bang_script>().bullet_size = trail_size;
        transform.parent = null;
    }

    // Update is called once per frame
    void Update()
    {
        // Alpha starts at 0.75 and falls by 0.75 per second, reaching zero just as the 1 s
        // deletion fires.
        linealpha -= Time.deltaTime * 0.75f;
        line.startColor = new Color(grayness, grayness, grayness, linealpha);
        line.endColor = new Color(grayness, grayness, grayness, linealpha);
    }

    public void delete_this()
    {
        // A fake copy is removed through Photon by its owner, or with a plain Destroy when
        // offline; other copies of it wait for the owner's network destroy.
        if (isFake)
        {
            if (GetComponent<PhotonView>().IsMine)
            {
                PhotonNetwork.Destroy(gameObject);
            }
            if (!PhotonNetwork.IsConnected)
            {
                Destroy(gameObject);
            }
        }
        else
        {
            Destroy(gameObject);
        }
    }
}
