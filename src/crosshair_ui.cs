/*
 * Places the crosshair sprites where a raycast from ref_gun hits, or 1000 units out on a miss, and
 * turns them to the camera's facing. The real one is sized by gun spread and a decaying bloom
 * value.
 */
using UnityEngine;

public class crosshair_ui : MonoBehaviour
{

    [HideInInspector]
    public Canvas canvas;

    public GameObject real_crosshair;
    public GameObject fake_crosshair;
    public GameObject ref_gun;
    public GameObject cam;
    public gun_script gun;

    [HideInInspector]
    public float current_bloom;

    void Start()
    {
        canvas = GetComponent<Canvas>();
        current_bloom = 0;
    }

    // Update is called once per frame
    void Update()
    {
        canvas.worldCamera = Camera.current;
        set_crosshair_pos(real_crosshair);
        if (fake_crosshair)
        {
            set_crosshair_pos(fake_crosshair, 1000);
        }

        // Exponential decay: each frame removes 10·deltaTime of the bloom, about 17% per frame at
        // 60 fps.
        current_bloom -= current_bloom * 10f * Time.deltaTime;
    }

    public void bloom()
    {
        current_bloom = 1f;
    }

    public void set_crosshair_pos(GameObject crosshair, float dist)
    {
        RaycastHit rch;
        bool success = Physics.Raycast(ref_gun.transform.position, ref_gun.transform.forward, out rch, 1000f);
        float d = 1000f;
        if (success)
        {
            d = rch.distance;
        }
        crosshair.transform.position = ref_gun.transform.position + ref_gun.transform.forward * d;
        crosshair.transform.forward = cam.transform.forward;

        // Growing with distance keeps the on-screen size steady. Multiplying by the gun camera's
        // field of view over ogfov shrinks the sprite when zoomed.
        crosshair.transform.localScale = Vector3.one * d * 0.01f * gun.guncam.fieldOfView / gun.ogfov;
    }

    public void set_crosshair_pos(GameObject crosshair)
    {
        RaycastHit rch;
        bool success = Physics.Raycast(ref_gun.transform.position, ref_gun.transform.forward, out rch, 1000f);
        float d = 1000f;
        if(success)
        {
            d = rch.distance;
        }
        crosshair.transform.position = ref_gun.transform.position + ref_gun.transform.forward * d;
        crosshair.transform.forward = cam.transform.forward;


        
        // d·tan(inaccuracy) is the spread radius at the hit distance. For example, 2° at 100 units
        // gives about 3.5, and full bloom doubles that.
        crosshair.transform.localScale = Vector3.one * d * Mathf.Tan(gun.current_inaccuracy * Mathf.Deg2Rad) * (current_bloom + 1f);
    }
}
