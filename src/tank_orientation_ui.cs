using UnityEngine;

public class tank_orientation_ui : MonoBehaviour
{
    public GameObject cam;
    public GameObject main_tank;
    public GameObject turret;

    public GameObject ui_tank;
    public GameObject ui_turret;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        float cam_y = cam.transform.eulerAngles.y;
        float tank_y = main_tank.transform.eulerAngles.y;
        float turret_y = turret.transform.eulerAngles.y;

        // The icons rotate around screen Z by the yaw difference from the camera, so the camera's
        // own heading always points up.
        ui_tank.transform.rotation = Quaternion.Euler(0,0,cam_y - tank_y);
        ui_turret.transform.rotation = Quaternion.Euler(0,0,cam_y - turret_y);
    }
}
