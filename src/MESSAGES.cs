using UnityEngine;
using Photon.Pun;
using UnityEngine.UI;

public class MESSAGES : MonoBehaviour
{
    public static Transform og_transform;
    // Start is called before the first frame update
    void Start()
    {
        og_transform = transform;
        // A flag of 1 is set elsewhere when a coin is earned; it is cleared and saved so the
        // message shows only once.
        if(AAA.coin_message == 1)
        {
            WRITE("You received a coin!");
            AAA.coin_message = 0;
            AAA.write_data();
        }
    }

    // Update is called once per frame
    void Update()
    {
    }

    public static void WRITE(string to_write)
    {
        // Each message is a new prefab parented under this object, so it relies on Start having
        // set og_transform.
        Instantiate(Resources.Load<GameObject>("message"), og_transform).GetComponent<Text>().text = to_write;
    }
}
