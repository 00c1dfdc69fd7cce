/*
 * Flashes an overlay image and plays a sound when the local tank is hit. TAKE_DAMAGE flashes white
 * with the damage clip, and TAKE_BOUNCE flashes black with the bounce clip. Start copies the
 * inspector clips into static fields so other scripts can trigger the effect without a reference.
 * Update fades the flash out.
 */
using UnityEngine;
using UnityEngine.UI;

public class TAKING_DAMAGE : MonoBehaviour
{
    public static Image pic;
    public static AudioSource sound;
    public static AudioClip sfx_damage;
    public static AudioClip sfx_bounce;
    public AudioClip local_clip_damage;
    public AudioClip local_clip_bounce;
    // Start is called before the first frame update
    void Start()
    {
        pic = FindObjectOfType<TAKING_DAMAGE>().GetComponent<Image>();
        sound = FindObjectOfType<TAKING_DAMAGE>().GetComponent<AudioSource>();
        pic.enabled = false;
        sfx_damage = local_clip_damage;
        sfx_bounce = local_clip_bounce;
    }

    // Update is called once per frame
    void Update()
    {
        if (pic.enabled)
        {
            Color c = pic.color;
            // Alpha falls by 2 per second, so a flash at full opacity is gone after about half a
            // second.
            c.a -= Time.deltaTime*2;
            pic.color = c;
            if (c.a <= 0)
            {
                pic.enabled = false;
            }
        }
    }

    public static void TAKE_DAMAGE(float dmg)
    {
        pic.enabled = true;
        pic.color = Color.white;
        sound.clip = sfx_damage;
        // Volume scales with damage but never drops below 7/35 = 0.2. A damage of 35 gives 1, and
        // larger damage gives more than 1 before the sfx setting is applied.
        sound.volume = Mathf.Max(dmg, 7) / 35f;
        sound.volume *= AAA.sfx_vol;
        sound.Play();
    }

    public static void TAKE_BOUNCE(float dmg)
    {
        pic.enabled = true;
        pic.color = Color.black;
        sound.clip = sfx_bounce;
        sound.volume = Mathf.Max(dmg, 7) / 35f;
        sound.volume *= AAA.sfx_vol;
        sound.Play();
    }
}
