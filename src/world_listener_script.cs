using UnityEngine;

public class world_listener_script : MonoBehaviour
{
    public LayerMask layer_for_all_cams;
    public Camera this_cam;
    // Start is called before the first frame update
    void Start()
    {
        if (!this_cam)
        {
            this_cam = GetComponent<Camera>();
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (!Camera.main)
        {
            return;
        }

        // Copies the main camera's pose and FOV every frame, so this camera sees the same view.
        transform.position = Camera.main.transform.position;

        transform.forward = Camera.main.transform.forward;

        this_cam.fieldOfView = Camera.main.fieldOfView;

        // The main camera's culling mask is forced to this layer set every frame, which overrides
        // any change made elsewhere.
        Camera.main.cullingMask = layer_for_all_cams;
    }
}
