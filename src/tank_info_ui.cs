/*
 * Shows the health bar and readout for whatever tank ctrls.stats points at, and hides them when it
 * is null. It also shows a running "-N" damage total that hath_taken_damage builds up and
 * hide_dmg_text clears three seconds after the last hit.
 */
using UnityEngine;
using UnityEngine.UI;

public class tank_info_ui : MonoBehaviour
{
    public enable_controls ctrls;
    public tank_stats looking_stats;
    public Slider hp_slider;
    public Image fill_hp_slider;
    public Text hp_text;
    public Text hp_lost_text;
    private int sustained_damage;
    // Start is called before the first frame update
    void Start()
    {
        hp_lost_text.text = "";
    }

    // Update is called once per frame
    void Update()
    {
        // Re-read every frame so the panel follows tank switches.
        looking_stats = ctrls.stats;

        if (looking_stats)
        {
            do_hp_stuffs();
        }
        else
        {
            hp_slider.gameObject.SetActive(false);
            hp_text.enabled = false;
        }
    }

    public void do_hp_stuffs()
    {
        hp_slider.gameObject.SetActive(true);
        hp_text.enabled = true;

        hp_slider.maxValue = looking_stats.max_hp;
        // Eases toward the current hp at a rate of 3 per second instead of jumping.
        hp_slider.value = Mathf.Lerp(hp_slider.value, looking_stats.hp_counter.hp, Time.deltaTime * 3);
        // tank_stats sets hp to 9999 on destruction, so anything above 9000 reads as destroyed and
        // the bar empties.
        if (looking_stats.hp_counter.hp > 9000)
        {
            hp_slider.value = 0;
        }

        Color fill_color = new Color(0, 0, 0, 0.5f);
        // Red rises and green falls as hp drops against max_hp; full health is pure green.
        fill_color.r = 1 - (looking_stats.hp_counter.hp / looking_stats.max_hp);
        fill_color.g = (looking_stats.hp_counter.hp / looking_stats.max_hp);
        fill_hp_slider.color = fill_color;                    //change hp actual color

        hp_text.text = ((int)looking_stats.hp_counter.hp).ToString() + "/" + looking_stats.max_hp.ToString();
        if (looking_stats.hp_counter.hp > 9000)
        {
            hp_text.text = "";
        }
    }

    public void hath_taken_damage(int dmg)
    {
        // Cancelling first restarts the three-second window on each hit, so damage of 40 then 25
        // within it shows "-65".
        CancelInvoke();
        Invoke("hide_dmg_text", 3);
        sustained_damage += dmg;
        hp_lost_text.text = "-" + sustained_damage;
    }

    public void hide_dmg_text()
    {
        sustained_damage = 0;
        hp_lost_text.text = "";
    }
}
