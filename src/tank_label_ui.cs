/*
 * Floats a name, driver and health label over each tank on screen and decides which labels stand
 * out. Updates alternate: on one frame the label is shown or hidden, moved and filled in. On the
 * next it measures its angle from the camera's view direction and competes for the smallest angle
 * through two static fields, one over all labels and one over bots. set_all_opacities then gives
 * the focus holders full opacity and a higher canvas sorting order, and fades the rest by
 * distance.
 */
using UnityEngine;
using UnityEngine.UI;

public class tank_label_ui : MonoBehaviour
{
    public tank_stats stats;
    public Text text_tankname;
    public Text text_username;
    public Text text_hp;
    public Slider slider_hp;
    public Image fill_hp;
    public Image bg_fill;

    public Text lost_hp_text;
    public Outline lost_hp_outline;
    [HideInInspector]
    public int sustained_damage;

    private int oghp;
    private Camera cam;
    public GameObject allobjs;

    private int frame;
    private static tank_label_ui current_smallest_cam_angle;
    private static tank_label_ui enemy_current_smallest_cam_angle;
    private static float focused_ally_dist;
    private static float focused_enemy_dist;
    [HideInInspector]
    public float myangle;

    private Canvas canvas;
    void Awake()
    {
        if (!stats)
        { stats = GetComponentInParent<tank_stats>(); }

        oghp = stats.max_hp;
        text_tankname.text = stats.TANK_NAME;
        text_hp.text = oghp.ToString();
        text_username.text = "";
        slider_hp.maxValue = oghp;
        slider_hp.value = oghp;
        lost_hp_text.text = "";
        frame = 0;
        // Every label claims the focus slots on Awake, so the last one awakened holds them until
        // the angle checks run.
        current_smallest_cam_angle = this;
        if (stats.bot)
        { enemy_current_smallest_cam_angle = this; }
        if (stats.enemy)
        { text_tankname.color = Color.red; }
        canvas = GetComponent<Canvas>();
    }

    // Update is called once per frame
    void Update()
    {
        text_username.text = stats.DRIVER_USERNAME;

        frame++;
        // The counter goes 1 then 2: the show-and-place work runs when it reaches 2 and resets it,
        // and the angle check runs when it is 1.
        if (frame == 2)
        {
            frame = 0;
            cam = Camera.main;

            // The first test holds when a point 0.1 ahead of the camera is no farther from the
            // tank, meaning the tank is in front of the camera. The label also hides for a
            // destroyed tank (hp 9999) and while this tank's driver or gunner control object is
            // active.
            if ((stats.transform.position - cam.transform.position).sqrMagnitude >= Vector3.SqrMagnitude(stats.transform.position - cam.transform.position - (cam.transform.forward * 0.1f))
                && stats.hp_counter.hp < 9000 && !(stats.DRIVER_CTRLS && stats.DRIVER_CTRLS.activeSelf) && !(stats.GUNNER_CTRLS && stats.GUNNER_CTRLS.activeSelf))
            {
                allobjs.SetActive(true);

                // Lifts the anchor by 2 units plus 10% of the camera distance, scaled by field of
                // view: at 100 units and 60 degrees that is 12 units above the tank.
                Vector2 newpos = cam.WorldToScreenPoint(stats.transform.position +
                    Vector3.up * 2 +
                    Vector3.up * Vector3.Distance(cam.transform.position, stats.transform.position) * 0.1f * cam.fieldOfView / 60);
                // Eases toward the target screen point rather than snapping to it.
                allobjs.transform.position = Vector3.Lerp(allobjs.transform.position, newpos, Time.deltaTime * 25);

                text_hp.text = stats.hp_counter.hp.ToString();
                slider_hp.value = Mathf.Lerp(slider_hp.value, stats.hp_counter.hp, Time.deltaTime * 3);

                // Red and green trade off with the hp ratio; set_all_opacities replaces the alpha
                // afterwards.
                Color fill_color = new Color((1 - (stats.hp_counter.hp / stats.max_hp)), (stats.hp_counter.hp / stats.max_hp), 0, 1);
                fill_hp.color = fill_color;

                set_all_opacities();
            }
            else
            {
                allobjs.SetActive(false);
                // The widest angle, so any shown label takes the focus from this one.
                myangle = 180;
            }
        }
        else
        {
            // The angle check needs a camera cached on a show frame and a visible label.
            if (!cam || !allobjs.activeSelf)
                return;
            else
            {
                // Angle in degrees between the camera's forward vector and the direction to the
                // tank; 0 is dead centre.
                myangle = Vector3.Angle(cam.transform.forward, stats.transform.position - cam.transform.position);

                // Focus only moves to a label with a smaller angle; hidden labels take no part.
                if (myangle < current_smallest_cam_angle.myangle)
                {
                    current_smallest_cam_angle = this;
                }
                if (stats.bot)
                {
                    if (myangle < enemy_current_smallest_cam_angle.myangle)
                    {
                        enemy_current_smallest_cam_angle = this;
                    }
                }
            }
        }
    }

    public void set_all_opacities()
    {
        float opac = 1;
        // Squared distance divided by 100000 and subtracted from 0.125: at 50 units this is 0.025,
        // giving opacity 0.1; at 100 units it is 0.1, giving opacity 0.025.
        float dist = Vector3.SqrMagnitude(cam.transform.position - stats.transform.position);
        dist /= 100000;
        Mathf.Clamp01(dist);
        opac = 0.125f - dist;

        // -5 is the default order. A focus holder moves to -4, and to -3 when it is also the
        // closer of the two focus holders, so it draws on top.
        canvas.sortingOrder = -5;

        // The distances are stored before the comparisons below read them.
        set_focused_dists();

        if (current_smallest_cam_angle == this)
        {
            opac = 1;
            canvas.sortingOrder = -4;
            if (focused_ally_dist <= focused_enemy_dist)
            {
                canvas.sortingOrder = -3;
            }
        }
        if (enemy_current_smallest_cam_angle == this)
        {
            opac = 1;
            canvas.sortingOrder = -4;
            if (focused_enemy_dist <= focused_ally_dist)
            {
                canvas.sortingOrder = -3;
            }
        }

        Color trgt_color;

        trgt_color = text_hp.color;
        trgt_color.a = opac;
        text_hp.color = trgt_color;

        trgt_color = text_tankname.color;
        trgt_color.a = opac;
        text_tankname.color = trgt_color;

        trgt_color = text_username.color;
        trgt_color.a = opac;
        text_username.color = trgt_color;

        trgt_color = fill_hp.color;
        trgt_color.a = opac;
        fill_hp.color = trgt_color;

        trgt_color = bg_fill.color;
        // The background uses half the label opacity; the damage text and its outline use four
        // times it.
        trgt_color.a = opac * 0.5f;
        bg_fill.color = trgt_color;

        trgt_color = lost_hp_text.color;
        trgt_color.a = opac * 4;
        lost_hp_text.color = trgt_color;

        trgt_color = lost_hp_outline.effectColor;
        trgt_color.a = opac * 4;
        lost_hp_outline.effectColor = trgt_color;
    }

    public void set_focused_dists()
    {
        // Only the current holders write their squared distance into the shared statics, which the
        // other holder's label compares against.
        if (current_smallest_cam_angle == this)
        {
            focused_ally_dist = Vector3.SqrMagnitude(cam.transform.position - stats.transform.position);
        }
        if (enemy_current_smallest_cam_angle == this)
        {
            focused_enemy_dist = Vector3.SqrMagnitude(cam.transform.position - stats.transform.position);
        }
    }

    public void hath_taken_damage(int dmg)
    {
        // Restarts the three-second clear on every hit while the total keeps growing.
        CancelInvoke();
        Invoke("hide_dmg_text", 3);
        sustained_damage += dmg;
        lost_hp_text.text = "-" + sustained_damage;
    }

    public void hide_dmg_text()
    {
        sustained_damage = 0;
        lost_hp_text.text = "";
    }
}
