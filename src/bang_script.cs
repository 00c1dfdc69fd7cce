/*
 * Draws a camera-facing flash sprite that grows and fades, then destroys itself. If bullet_size is
 * set, that size is used, the flash lives 0.5 s and animates fast. Otherwise it uses size, lives 3
 * s and animates slowly. Both modes spawn a smoke object that receives the final size.
 */
using UnityEngine;

public class bang_script : MonoBehaviour
{
    [HideInInspector]
    public float size;
    [HideInInspector]
    public float bullet_size;
    [HideInInspector]
    public float current_mult;
    [HideInInspector]
    public float angle;
    [HideInInspector]
    public float current_alpha;
    [HideInInspector]
    public SpriteRenderer costume;

    public GameObject smoke;

    // Start is called before the first frame update
    void Start()
    {
        current_alpha = 1;
        costume = GetComponent<SpriteRenderer>();
        angle = Random.Range(0, 360);
        current_mult = 1;
        // bullet_size overrides size; bullet_script sets it right after Instantiate, before Start
        // runs, which selects the short-lived mode.
        transform.localScale = Vector3.one * size;
        if(bullet_size > 0)
        {
            transform.localScale = Vector3.one * bullet_size;
            size = bullet_size;
        }
        Instantiate(smoke, transform.position, transform.rotation).GetComponent<smoke_script>().og_size = size;
        transform.position += new Vector3(Random.Range(-0.05f, 0.05f), Random.Range(-0.05f, 0.05f), Random.Range(-0.05f, 0.05f));
        if(bullet_size > 0)
        {
            Invoke("disappear", 0.5f);
            return;
        }
        Invoke("disappear", 3f);
    }

    // Update is called once per frame
    void Update()
    {
        transform.LookAt(Camera.main.transform.position);
        if (bullet_size > 0)
        {
            // Fast mode: the multiplier grows by 198 per second and alpha falls by 2 per second.
            // Over its 0.5 s life the flash reaches 100 times its size just as it fades out.
            current_mult += 99 * Time.deltaTime * 2;
            current_alpha -= Time.deltaTime*2;
        }
        else
        {
            // Slow mode: the multiplier grows by 2/3 per second and alpha falls by 1/3 per second.
            // After 3 s the flash is three times its size at alpha zero.
            current_mult += 2f * Time.deltaTime / 3;
            current_alpha -= Time.deltaTime / 3f;
        }
        transform.localScale = size*current_mult*Vector3.one;
        costume.color = new Color(1, 1, 1, current_alpha);
    }

    public void disappear()
    {
        Destroy(gameObject);
    }
}
