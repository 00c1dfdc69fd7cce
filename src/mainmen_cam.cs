using UnityEngine;

public class mainmen_cam : MonoBehaviour
{
    public float timer;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        timer += Time.deltaTime;
        // The camera sways ±5 degrees in yaw, with one full cycle about every 94 seconds (2π ×
        // 15).
        transform.eulerAngles = new Vector3(0, Mathf.Sin(timer/15f) * 5f ,0);
    }
}
