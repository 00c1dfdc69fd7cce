using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class tank_select_button : MonoBehaviour
{
    public enable_controls controls;

    public tank_stats assigned_tank;

    public Image[] seat_imgs;
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// The actual switch, including any seat rules, is left to enable_controls.set_new_tank.
    /// </summary>
    public void clicked()
    {
        controls.set_new_tank(assigned_tank);
    }
}
