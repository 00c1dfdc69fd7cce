using UnityEngine;

public class coin_giver : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // The countdown runs only during play, but the reward check below runs even when the game
        // is paused or over.
        if(AAA.playing && !AAA.GAMEOVER)
            AAA.time_til_coin -= Time.deltaTime;
        if(AAA.time_til_coin <= 0)
        {
            AAA.level++;
            // Each level adds 30 seconds up to a cap of 540; for example level 2 gives 480 and
            // level 4 or higher gives 540.
            AAA.time_til_coin = Mathf.Min(420 + AAA.level * 30, 540);
            AAA.coins += 1;
            AAA.coin_message = 1;
            AAA.write_data();
            print("got coin");
        }
    }
}
