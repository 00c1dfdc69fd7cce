using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts a run of the game through the host, with its own preferences file, and types commands.
/// </summary>
public static class play
{
    public static string prefs;

    public static void start(bool keep_prefs = false)
    {
        if (!keep_prefs || prefs == null)
        {
            prefs = Path.Combine(Path.GetTempPath(), "tanks_prefs_" + Path.GetRandomFileName());
        }
        game.start(prefs);
    }

    public static string run(params string[] lines)
    {
        string output = "";
        foreach (string line in lines)
        {
            output += commands.run(line);
        }
        return output;
    }

    // An offline match, its first frames run.
    public static enable_controls match()
    {
        start();
        run("click offline", "wait 0.5");
        return find<enable_controls>();
    }

    // An offline match with no bots: the spawner and its starting tanks are removed.
    public static enable_controls quiet_match()
    {
        enable_controls controls = match();
        Object.Destroy(find<enemy_spawner>().gameObject);
        foreach (tank_stats t in Object.FindObjectsOfType<tank_stats>())
        {
            Object.Destroy(t.gameObject);
        }
        run("wait 0.1");
        return controls;
    }

    // A tank from the match's own prefabs, placed where a test wants it.
    public static tank_stats place(string tank_name, Vector3 position, float yaw)
    {
        GameObject prefab = Resources.Load<GameObject>("TANKS/" + tank_name);
        tank_stats tank = Object.Instantiate(prefab, position, Quaternion.Euler(0, yaw, 0)).GetComponent<tank_stats>();
        // owned by this player, as enemy_spawner makes its tanks
        foreach (Photon.Pun.PhotonView view in tank.GetComponentsInChildren<Photon.Pun.PhotonView>())
        {
            view.OwnerActorNr = Photon.Pun.PhotonNetwork.LocalPlayer.ActorNumber;
        }
        enable_controls.REFRESH_TANKLIST();
        return tank;
    }

    // A box that is neither ground nor armour, in the way of bots and shots.
    public static GameObject wall(Vector3 position, Vector3 size)
    {
        GameObject go = new GameObject("wall", typeof(BoxCollider));
        go.transform.position = position;
        go.transform.localScale = size;
        return go;
    }

    // The tank that spawn_tank puts in the match, selected, landed on the ground.
    public static tank_stats spawn()
    {
        run("click spawn_tank", "wait 1.5");
        return find<enable_controls>().stats;
    }

    // Types the driver's keys for a tenth of a second: turn toward a point, and drive on while it is
    // ahead and farther than near.
    public static void drive_toward(tank_stats tank, Vector3 point, float near)
    {
        Vector3 to = point - tank.transform.position;
        float angle = Mathf.DeltaAngle(tank.transform.eulerAngles.y, (float)System.Math.Atan2(to.x, to.z) * Mathf.Rad2Deg);
        to.y = 0;
        bool turn = Mathf.Abs(angle) > 3, ahead = to.magnitude > near && Mathf.Abs(angle) < 45;
        run(turn ? (angle > 0 ? "key D 0.1" : "key A 0.1") : "", ahead ? "key W 0.1" : "", turn || ahead ? "wait 0" : "wait 0.1");
    }

    // Holds keys for some frames, as the engine reads them.
    public static void hold(int frames, params KeyCode[] keys)
    {
        for (int i = 0; i < frames; i++)
        {
            Input.set_frame(keys, new Vector2(0, 0), 0);
            Engine.step();
        }
    }

    public static T find<T>() where T : Object
    {
        return Object.FindObjectOfType<T>();
    }
}
