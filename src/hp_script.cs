/*
 * Holds a tank's hit points and applies hits sent to it as RPCs. Each hit lowers hp, updates the
 * tank's own label, and, when the local player is driving or gunning this tank, also drives the
 * screen damage effect and info panel. Bullet holes are placed as children of the named collider
 * object found anywhere below this object, and discarded if no object has that name.
 */
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;

public class hp_script : MonoBehaviour
{
    public float hp;
    public PhotonView view;
    private tank_label_ui label_ui;
    private tank_info_ui info_ui;

    private void Awake()
    {
        if(!view)
        { view = GetComponent<PhotonView>(); }

        label_ui = GetComponentInChildren<tank_label_ui>();
        info_ui = FindObjectOfType<tank_info_ui>();
    }



    [PunRPC]
    public void take_damage(int dmg)
    {
        // Only hp is reduced here; nothing in this method reacts when it reaches zero.
        hp -= dmg;

        if (label_ui)
        { label_ui.hath_taken_damage(dmg); }

        if (GetComponent<tank_stats>())
        {
            tank_stats st = GetComponent<tank_stats>();

            // An active gunner or driver control object marks this as the local player's own tank,
            // so only they see the damage feedback.
            if ((st.GUNNER_CTRLS != null && st.GUNNER_CTRLS.activeSelf) ||
                (st.DRIVER_CTRLS != null && st.DRIVER_CTRLS.activeSelf))
            {
                TAKING_DAMAGE.TAKE_DAMAGE(dmg);

                 if(info_ui)
                 { info_ui.hath_taken_damage(dmg); }
            }
        }

    }


    [PunRPC]
    public void spawn_bullet_hole(string collider_name, Vector3 local_pos, Vector3 forward, float size)
    {
        GameObject hole = GameObject.Instantiate(Resources.Load<GameObject>("bullet hole"));
        hole.transform.localScale = Vector3.one * size;
        // The hole keeps its prefab parent and is discarded when no descendant has the collider's
        // name.
        GameObject g = find_child(collider_name, this.gameObject);

        if (g)
        {
            hole.transform.parent = g.transform;
            hole.transform.forward = forward;
            // The direction is applied after parenting and the position as a local offset, so the
            // hole moves with the part it hit.
            hole.transform.localPosition = local_pos;
        }
        else
        {
            Destroy(hole);
        }
    }

    public GameObject find_child(string child_name, GameObject parent)
    {
        // Transform.Find checks direct children first; then each child's subtree is searched depth
        // first in index order, and the search is repeated on the first subtree that matches to
        // return its result.
        Transform t = parent.transform.Find(child_name);
        if(t)
        return t.gameObject;
        for (int i = 0; i < parent.transform.childCount; i++)
        {
            if (find_child(child_name, parent.transform.GetChild(i).gameObject))
                return  find_child(child_name, parent.transform.GetChild(i).gameObject);
        }
            
        return null;

    }
}
