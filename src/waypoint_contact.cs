using UnityEngine;

public class waypoint_contact : MonoBehaviour
{
    public Vector3 waypoint_pos;
    public bool colliding;

    private void Start()
    {
        waypoint_pos = transform.position;                     //set waypoint pos at spawn
    }

    private void OnEnable()
    {
        colliding = false;
        // The probe only lives for two physics steps. If nothing is hit by then, colliding stays
        // false.
        Invoke("disable_this", Time.fixedDeltaTime * 2);
    }
    private void Update()
    {
        transform.position = waypoint_pos;                      //constantly update position so it stays nicely inside the tank model
    }

    private void OnTriggerEnter(Collider other)
    {
        // Trigger messages reach a disabled script too; hits after the window don't count.
        if (!enabled)
        {
            return;
        }

        // Terrain, armor and Ignore Raycast colliders don't count as obstacles.
        if (other.GetComponent<Terrain>())
        {
            return;
        }

        if (other.gameObject.layer == LayerMask.NameToLayer("ARMOR"))
        {
            return;
        }
        if (other.gameObject.layer == LayerMask.NameToLayer("Ignore Raycast"))
        {
            return;
        }

        colliding = true;
        // Disabling the component stops Update, and the result stays in colliding.
        enabled = false;
    }

    public void disable_this()
    {
        enabled = false;
    }
}
