/*
 * Tints its Image from green toward red as the parent tank's hp falls, at half opacity.
 */
using UnityEngine;
using UnityEngine.UI;

public class ui_hp_box_fill_script : MonoBehaviour
{
    [HideInInspector]
    public Image pic;
    [HideInInspector]
    public tank_stats stats;
    [HideInInspector]
    public int og_hp;
    void Awake()
    {
        pic = GetComponent<Image>();
        stats = GetComponentInParent<tank_stats>();
        og_hp = stats.max_hp;
    }

    // Update is called once per frame
    void Update()
    {
        // The ratio is taken against the maximum captured once in Awake.
        float percent = stats.hp_counter.hp / og_hp;

        Color fill_color = new Color(0, 0, 0, 0.5f);
        fill_color.r = 1 - percent;
        fill_color.g = percent;

        pic.color = fill_color;
    }
}
