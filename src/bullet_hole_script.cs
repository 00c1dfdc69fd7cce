using UnityEngine;

public class bullet_hole_script : MonoBehaviour
{
    public bool face_player;
    // Start is called before the first frame update
    void Start()
    {
        
    }
    public void delete_thyself()
    {
        Destroy(gameObject);
    }
}
