/*
 * Stores a plate's thickness and track flag, and puts its object on the ARMOR layer in Awake.
 */
using UnityEngine;

public class armor : MonoBehaviour
{
    public float thickness;
    public bool isTrack;
    void Awake()
    {
        gameObject.layer = LayerMask.NameToLayer("ARMOR");
    }
}
