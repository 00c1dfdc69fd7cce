/*
 * Every 0.1 seconds while ACTIVE_OBJ is active, shows the effective armor thickness under the aim,
 * coloured by how the gun's penetration compares with it.
 */
using UnityEngine;
using UnityEngine.UI;

public class ui_thickness_text : MonoBehaviour
{
    public Text text;

    public GameObject ACTIVE_OBJ;
    public GameObject aim_obj;

    public gun_script gun;

    [HideInInspector]
    public float pen;
    private void OnEnable()
    {
        text.text = "";
        text.color = Color.red;
    }
    void Awake()
    {
        // Starts the repeating check; pen is read from the gun only here, so later changes to
        // gun.pen are not seen.
        InvokeRepeating("check_thickness", 0.1f, 0.1f);

        text = GetComponent<Text>();

        pen = gun.pen;
    }

    public void check_thickness()
    {
        if (!ACTIVE_OBJ.activeSelf)
        {
            return;
        }
        
        RaycastHit hit;

        if (Physics.Raycast(aim_obj.transform.position, aim_obj.transform.forward, out hit, 10000))
        {
            if (hit.collider)
            {
                if (hit.collider.GetComponent<armor>())
                {
                    // Thickness divided by the cosine of the impact angle gives the path through
                    // the plate, so 100 mm hit at 60 degrees reads as 200 mm.
                    float impactAngle = Vector3.Angle(hit.normal, -aim_obj.transform.forward);           //get angle
                    float thick = hit.collider.GetComponent<armor>().thickness / Mathf.Cos(impactAngle * Mathf.Deg2Rad);                  //calculate thickness

                    if (thick > 0)
                    {
                        text.text = ((int)thick).ToString() + "mm";

                        // Penetration 150 against 200 mm gives 0.75, so red is 0.25 and green is
                        // 0.75.
                        float percentpen = pen / thick;
                        Color pen_color = new Color(0, 0, 0);
                        pen_color.r = 1 - percentpen;
                        pen_color.g = percentpen;

                        text.color = pen_color;
                    }
                    else
                    {
                        // A zero or negative result is shown as "--mm" in green.
                        text.text = "--mm";
                        text.color = Color.green;
                    }
                }
                else
                {
                    // Hits on objects without an armor component clear the text.
                    text.text = "";
                    text.color = Color.gray;
                }
            }
        }
        else
        {
            text.text = "";
        }
    }
}
