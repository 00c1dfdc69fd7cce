/*
 * Drives the tank's engine AudioSource from the driving script. Start caches the components and
 * turns stats.max_speed into an integer. Each Update rescales the volume by the global sfx setting
 * and sets the pitch from speed while steering or throttle input is held.
 */
using UnityEngine;

public class tank_engine_sound : MonoBehaviour
{
    [HideInInspector]
    public AudioSource sound;
    [HideInInspector]
    public Rigidbody rb;
    [HideInInspector]
    public tank_stats stats;
    [HideInInspector]
    public tank_driving_script drive;

    private int max_speed;
    // Start is called before the first frame update
    void Start()
    {
        sound = GetComponent<AudioSource>();
        sound.volume = 0.5f;
        sound.pitch = 1;
        sound.minDistance = 5;

        rb = GetComponent<Rigidbody>();
        stats = GetComponent<tank_stats>();
        drive = GetComponentInChildren<tank_driving_script>(true);

        max_speed = (int)stats.max_speed;
    }

    // Update is called once per frame
    void Update()
    {
        // Returns when no tank_driving_script was found, or when it has since been destroyed, as
        // tank_stats does on death.
        if (!drive)
        {
            return;
        }
        else
        {
            sound.volume = 0.5f * AAA.sfx_vol;
            if (drive.enabled == false || (drive.side_input == 0 && drive.forward_input == 0))
            {
                sound.pitch = 1;
            }
            else
            {
                // Maps speed to a pitch around 1: with max_speed 20, standing still gives 0.75,
                // speed 10 gives 1 and speed 20 gives 1.25.
                sound.pitch = 1 + (((drive.vel.magnitude / max_speed) - 0.5f) * 0.5f);
            }
        }
    }
}
