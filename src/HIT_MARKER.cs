/*
 * Flashes a hit marker using a shared static Image. PLAY shows it white with a sound for 0.1 s,
 * and BOUNCE_PLAY shows it black without sound for 0.25 s. Start must run first to fill the static
 * fields and hide the image.
 */
using UnityEngine;
using UnityEngine.UI;

public class HIT_MARKER : MonoBehaviour
{
    [HideInInspector]
    public static Image pic;
    [HideInInspector]
    public static AudioSource sound;
    // Start is called before the first frame update
    void Start()
    {
        pic = GetComponent<Image>();
        sound = GetComponent<AudioSource>();
        pic.enabled = false;
    }

    public static void PLAY()
    {
        pic.enabled = true;
        pic.color = Color.white;
        sound.volume = AAA.sfx_vol;
        sound.Play();
        // Static methods cannot call Invoke, so they look up the tagged instance and schedule
        // hide_marker on it.
        GameObject.FindGameObjectWithTag("HIT MARKER").GetComponent<HIT_MARKER>().Invoke("hide_marker", 0.1f);
    }

    public static void BOUNCE_PLAY()
    {
        pic.enabled = true;
        pic.color = Color.black;
        GameObject.FindGameObjectWithTag("HIT MARKER").GetComponent<HIT_MARKER>().Invoke("hide_marker", 0.25f);
    }

    public void hide_marker()
    {
        pic.enabled = false;
    }
}
