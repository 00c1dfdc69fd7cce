/*
 * While the right mouse button is held, mouse motion turns this mount within ±20° of yaw and
 * pitch. MG is then eased 10% per frame toward the mount's facing, so it trails the aim.
 */
using UnityEngine;

public class driver_mg_script : MonoBehaviour
{
    public GameObject MG;

    public float angleInDegrees;
    public float updown;

    [HideInInspector]
    public float side_bounds;
    [HideInInspector]
    public float vertical_bounds;

    void Start()
    {
        side_bounds = 20f;
        vertical_bounds = 20f;
        angleInDegrees = 0;
        updown = 0;
    }

    // Update is called once per frame
    void Update()
    {
        aim();
    }

    public void aim()
    {
        if (!Input.GetKey(KeyCode.Mouse1))
            return;

        float mousex = Input.GetAxis("Mouse X");
        float mousey = -Input.GetAxis("Mouse Y");
        angleInDegrees += mousex;
        if (Mathf.Abs(angleInDegrees) > side_bounds)
        {
            // Clamps to the bound and keeps the sign, so 23 becomes 20 and −25 becomes −20.
            angleInDegrees = Mathf.Sign(angleInDegrees) * side_bounds;
        }

        updown += mousey;
        if (Mathf.Abs(updown) > side_bounds)
        {
            updown = Mathf.Sign(updown) * vertical_bounds;
        }

        transform.localRotation = Quaternion.Euler(updown, angleInDegrees, 0);

        MG.transform.forward = Vector3.Lerp(MG.transform.forward , transform.forward, 0.1f);
    }
}
