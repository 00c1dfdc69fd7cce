/*
 * Spawns the two opening tanks and then keeps topping up enemy tanks and people while a match
 * runs. The spawner removes itself in the sandbox room or once the game is over. Start schedules
 * two repeating callbacks, but only on the master client or when offline: spawn_new_tanks every 10
 * seconds and spawn_new_people every 60 seconds. Each round compares the counts held by
 * enable_controls with caps that grow with the room's player count, spawns a random batch while
 * under a cap, and then calls enable_controls.REFRESH_TANKLIST.
 */
using Photon.Pun;
using UnityEngine;

public class enemy_spawner : MonoBehaviour
{
    void Start()
    {
        // In the sandbox room nothing is spawned: the whole object is destroyed and Start returns
        // before any callback is scheduled.
        if(PhotonNetwork.IsConnected && PhotonNetwork.CurrentRoom.Name == "sandbox")
        {
            Destroy(this.gameObject);
            return;
        }

        // Only the master client spawns, as in starting_tanks, so the waves don't multiply with the
        // players.
        if (PhotonNetwork.IsMasterClient || !PhotonNetwork.IsConnected)
        {
            // The first tank round runs 3 seconds after Start and then every 10 seconds; the first
            // people round runs after 1 second and then every 60 seconds.
            InvokeRepeating("spawn_new_tanks", 3, 10);
            InvokeRepeating("spawn_new_people", 1, 60);
        }
        // Called on every client, but starting_tanks does its own master-or-offline check, so the
        // two opening tanks are created once per room.
        starting_tanks();

    }

    public void starting_tanks()
    {
        if (PhotonNetwork.IsMasterClient || !PhotonNetwork.IsConnected)
        {
            // Places one friendly tank and one enemy tank at fixed positions. Every PhotonView in
            // each spawned hierarchy is given the local player's actor number and an ownership
            // request, as the wave spawns below also do.
            PhotonView[] views1 = PhotonNetwork.Instantiate("TANKS/Mk.L Friendly", new Vector3(20, 2, 20), Quaternion.Euler(0, 150, 0)).GetComponentsInChildren<PhotonView>();

            for (int i = 0; i < views1.Length; i++)
            {
                views1[i].OwnerActorNr = PhotonNetwork.LocalPlayer.ActorNumber;
                views1[i].RequestOwnership();
            }


            PhotonView[] views = PhotonNetwork.Instantiate("TANKS/Mk.L Enemy", new Vector3(-7, 4, 50), Quaternion.Euler(0, 0, 0)).GetComponentsInChildren<PhotonView>();

            for (int i = 0; i < views.Length; i++)
            {
                views[i].OwnerActorNr = PhotonNetwork.LocalPlayer.ActorNumber;
                views[i].RequestOwnership();
            }
        }
    }


    private void Update()
    {
        if(AAA.GAMEOVER)
        Destroy(this.gameObject);
    }



    public void spawn_new_tanks()
    {
        // Player count used to scale every cap in this round; it stays 1 offline.
        int p = 1;
        if(PhotonNetwork.IsConnected)
        p = PhotonNetwork.CurrentRoom.PlayerCount;

        // The medium cap is 3 plus 2 per extra player, compared with <=, so with 3 players a batch
        // still spawns while 7 or fewer red tanks exist.
        if (enable_controls.RED_TANKS.Count <= (3 + (p - 1) * 2))
        {
            //mediums
            int how_many_mediums = Random.Range(1, 4);
            // Random.Range on ints excludes its upper bound, so each batch has 1 to 3 mediums.
            for (int i = 0; i < how_many_mediums; i++)
            {
                // r falls in -2..3, six values: 2 gives a Sidewinder, 3 a Boat Machine, and the
                // other four values leave the Mk.L, so roughly two thirds are Mk.L.
                int r = Random.Range(-2, 4);
                string tank_name = "Mk.L Enemy";
                if (r == 2)
                    tank_name = "Sidewinder Enemy";
                if (r == 3)
                    tank_name = "Boat Machine Enemy";
                // Each medium gets its own random spot in a band 400 to 700 units along z.
                Vector3 pos = new Vector3(Random.Range(-200, 200), 10, Random.Range(400, 700));
                if (PhotonNetwork.IsConnected)
                {
                    PhotonView[] views = PhotonNetwork.Instantiate("TANKS/" + tank_name, pos, Quaternion.Euler(0, 0, 0)).GetComponentsInChildren<PhotonView>();

                    for (int j = 0; j < views.Length; j++)
                    {
                        views[j].OwnerActorNr = PhotonNetwork.LocalPlayer.ActorNumber;
                        views[j].RequestOwnership();
                    }
                }
                else 
                {
                    // Offline the prefab is loaded from Resources and instantiated locally; views
                    // get the actor number but no ownership request.
                    PhotonView[] views = GameObject.Instantiate(Resources.Load<GameObject>("TANKS/" + tank_name), pos, Quaternion.Euler(0, 0, 0)).GetComponentsInChildren<PhotonView>();

                    for (int j = 0; j < views.Length; j++)
                    {
                        views[j].OwnerActorNr = PhotonNetwork.LocalPlayer.ActorNumber;
                    }
                }


            }
        }
        //litghts
        if (enable_controls.RED_TANKS.Count <= (5 + (p - 1) * 1.5f))
        {
            // The count is drawn from -3..1, so four of five draws give zero lights and one gives
            // a single light. The cap is 5 plus 1.5 per extra player, so 3 players allow up to 8.
            int how_many_lights = Random.Range(-3, 2);
            for (int i = 0; i < how_many_lights; i++)
            {
                Vector3 pos2 = new Vector3(Random.Range(-200, 200), 10, Random.Range(400, 700));
                if (PhotonNetwork.IsConnected)
                {
                    PhotonView[] views2 = PhotonNetwork.Instantiate("TANKS/Mk.I Enemy", pos2, Quaternion.Euler(0, 0, 0)).GetComponentsInChildren<PhotonView>();
                    for (int j = 0; j < views2.Length; j++)
                    {
                        views2[j].OwnerActorNr = PhotonNetwork.LocalPlayer.ActorNumber;
                        views2[j].RequestOwnership();
                    }
                }
                else
                {
                    PhotonView[] views2 = Instantiate(Resources.Load<GameObject>("TANKS/Mk.I Enemy"), pos2, Quaternion.Euler(0, 0, 0)).GetComponentsInChildren<PhotonView>();
                    for (int j = 0; j < views2.Length; j++)
                    {
                        views2[j].OwnerActorNr = PhotonNetwork.LocalPlayer.ActorNumber;
                    }
                }

            }
        }


        // The tank list is refreshed after every round, including rounds where the caps allowed no
        // spawn.
        enable_controls.REFRESH_TANKLIST();
    }
    public void spawn_new_people()
    {
        int p = 1;
        if (PhotonNetwork.IsConnected)
            p = PhotonNetwork.CurrentRoom.PlayerCount;

        // People are capped at 20 plus 8 per extra player.
        if (enable_controls.ALL_PEOPLE.Length <= (20 + (p - 1) * 8))
        {
            //people
            int how_many_people = Random.Range(1, 8);
            // The position is drawn once before the loop, so the whole group of 1 to 7 people
            // spawns at the same spot.
            Vector3 pos = new Vector3(Random.Range(-200, 200), 10, Random.Range(300, 600));
            for (int i = 0; i < how_many_people; i++)
            {
                if (PhotonNetwork.IsConnected)
                {
                    PhotonView[] views = PhotonNetwork.Instantiate("TANKS/person", pos, Quaternion.Euler(0, 0, 0)).GetComponentsInChildren<PhotonView>();

                    for (int j = 0; j < views.Length; j++)
                    {
                        views[j].OwnerActorNr = PhotonNetwork.LocalPlayer.ActorNumber;
                        views[j].RequestOwnership();
                    }
                }
                else
                {
                    PhotonView[] views = GameObject.Instantiate(Resources.Load<GameObject>("TANKS/person"), pos, Quaternion.Euler(0, 0, 0)).GetComponentsInChildren<PhotonView>();

                    for (int j = 0; j < views.Length; j++)
                    {
                        views[j].OwnerActorNr = PhotonNetwork.LocalPlayer.ActorNumber;
                    }
                }

            }
        }
        enable_controls.REFRESH_TANKLIST();
    }


}
