using UnityEngine;

/// <summary>
/// Credits panel that hides itself on start and on back.
/// </summary>
public class credits_script : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        gameObject.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void back()
    {
        gameObject.SetActive(false);
    }
}
