/*
 * Moves any tank whose collider enters this trigger to teleport_to. It finds the tank by searching
 * up from the collider for tank_stats, so hits on child parts also count.
 */
using System.Collections;
using UnityEngine;
using Photon.Pun;
using UnityEngine.SceneManagement;
using Hashtable = ExitGames.Client.Photon.Hashtable;
using Photon.Realtime;

public class teleporter : MonoBehaviour
{
    public Vector3 teleport_to;

    private void OnTriggerEnter(Collider other)
    {
        tank_stats stats = other.GetComponentInParent<tank_stats>();
        if (stats)
        {
            stats.gameObject.transform.position = teleport_to;
        }
    }
}
