/*
 * Gives a prop hp equal to its scale volume and keeps its collider off until a random 0.1–1 s
 * after Start. The first collision after that adds a Rigidbody whose mass equals that hp.
 */
using UnityEngine;

public class destructible_script : MonoBehaviour
{
    public float hp;
    public Rigidbody rb;

    [HideInInspector]
    public bool has_rb;

    void Awake()
    {
        GetComponent<Collider>().enabled = false;
    }

    // Start is called before the first frame update
    void Start()
    {
        hp = transform.localScale.x * transform.localScale.y * transform.localScale.z;

        Invoke("allow_destruction", Random.Range(0.1f, 1f)) ;
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private void OnCollisionEnter(Collision other)
    {
        try_give_rb();
    }

    public void allow_destruction()
    {
        GetComponent<Collider>().enabled = true;
    }

    public void try_give_rb()
    {
        if(has_rb)
        {
            return;
        }

        // A prop that already carries a Rigidbody never gets a second one.
        if(GetComponent<Rigidbody>())
        {
            return;
        }

        rb = gameObject.AddComponent<Rigidbody>();
        rb.mass = hp;
        has_rb = true;
    }
}
