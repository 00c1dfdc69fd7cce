using UnityEngine;
using Xunit;

public class objective_tests
{
    // Keeps a tank in the cart's box for some frames, as a pushing tank would be.
    static void push(tank_stats tank, cart_script cart, int frames)
    {
        for (int i = 0; i < frames && !AAA.GAMEOVER; i++)
        {
            tank.transform.position = cart.transform.position;
            Engine.step();
        }
    }

    [Fact]
    public void a_friendly_tank_pushes_the_cart_along_its_rail_to_the_win_screen()
    {
        play.quiet_match();
        AAA.username = "Ann";
        tank_stats mine = play.spawn();
        play.run("key Alpha1", "wait 0.1");
        cart_script cart = play.find<cart_script>();
        Vector3 start = cart.transform.position;
        push(mine, cart, 60);
        Assert.InRange(cart.transform.position.z - start.z, 2.5f, 3);
        Assert.InRange(AAA.SCORE, 0.35f, 0.4f);

        mine.transform.position = new Vector3(0, 1, -50);
        tank_stats enemy = play.place("Mk.L Enemy", cart.transform.position, 0);
        play.run("wait 1.1");
        Vector3 at = cart.transform.position;
        push(enemy, cart, 60);
        Assert.Equal(at, cart.transform.position);

        Object.Destroy(enemy.gameObject);
        push(mine, cart, 60 * 40);
        Assert.True(cart.WIN.activeSelf);
        Assert.True(AAA.GAMEOVER);
        end_card_ui card = cart.WIN.GetComponent<end_card_ui>();
        Assert.Matches(@"^Ann - \d+\n$", card.scoreboard.text);
        Assert.Equal("Ann - 0\n", card.damageboard.text);
    }

    [Fact]
    public void the_timer_counts_down_and_at_zero_the_match_is_lost()
    {
        play.match();
        tank_stats mine = play.spawn();
        play.run("key Alpha2", "wait 0.1");
        timer clock = play.find<timer>();
        Assert.Contains("text timer: 09:59", play.run("show"));
        clock.time = 125.5f;
        Assert.Contains("text timer: 02:05", play.run("wait 0.1", "show"));
        clock.time = 1;
        play.run("wait 1.5");
        Assert.True(clock.lose.activeSelf);
        Assert.True(AAA.LOST && AAA.GAMEOVER);
        Assert.Equal(0, Time.timeScale);
        Assert.Empty(Object.FindObjectsOfType<tank_driving_script>());
        Assert.Empty(Object.FindObjectsOfType<gun_script>());
    }

    [Fact]
    public void the_end_card_leads_to_the_menu_and_a_new_match_starts_afresh()
    {
        play.match();
        play.find<timer>().time = 0.1f;
        play.run("wait 0.5", "click main_menu", "wait 0.1");
        Assert.Equal("join room", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        play.run("click offline", "wait 0.5");
        Assert.False(AAA.GAMEOVER);
        Assert.InRange(play.find<timer>().time, 599, 600);
    }

    [Fact]
    public void the_teleporter_moves_a_tank_that_enters_it()
    {
        play.quiet_match();
        teleporter porter = play.find<teleporter>();
        tank_stats tank = play.place("Sidewinder", porter.transform.position, 0);
        play.run("wait 0.1");
        Assert.Equal(porter.teleport_to, tank.transform.position);
    }

    [Fact]
    public void a_tank_touching_a_prop_gives_it_one_rigidbody_as_heavy_as_its_volume()
    {
        play.quiet_match();
        play.run("wait 1");
        destructible_script crate = play.find<destructible_script>();
        Assert.Null(crate.GetComponent<Rigidbody>());
        tank_stats tank = play.place("Sidewinder", crate.transform.position + new Vector3(0, 0, 2), 0);
        play.run("wait 0.1");
        tank.transform.position += new Vector3(0, 0, 1);
        play.run("wait 0.1");
        Assert.Single(crate.gameObject.GetComponents<Rigidbody>());
        Assert.Equal(8, crate.GetComponent<Rigidbody>().mass);
    }

    [Fact]
    public void the_marker_faces_the_camera_and_keeps_its_size_on_screen_at_60_and_80()
    {
        play.quiet_match();
        marker_script marker = play.find<marker_script>();
        Camera cam = Camera.main;
        float dist = Vector3.Distance(marker.transform.position, cam.transform.position);
        Assert.Equal(cam.transform.forward, marker.transform.forward);
        Assert.Equal(marker.ogsize.x * dist * 0.1f, marker.transform.localScale.x, 3);
        cam.fieldOfView = 70;
        play.run("wait 0.1");
        Assert.Equal(Vector3.zero, marker.transform.localScale);
        cam.fieldOfView = 80;
        play.run("wait 0.1");
        Assert.Equal(marker.ogsize.x * dist * 0.1f, marker.transform.localScale.x, 3);
    }
}
