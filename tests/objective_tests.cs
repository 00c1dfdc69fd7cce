/*
 * Tests the match objectives and props, mostly by driving a tank in short steps with
 * play.drive_toward: pushing the cart to the win screen, the countdown timer and the loss, the end
 * card's way back to the menu, the teleporter, props that gain a rigidbody when hit, and the
 * marker over the field. Most tests use quiet_match so that no bot gets in the way. Loops stop on
 * their condition or after 600 steps, so a run that never meets the condition fails on the assert
 * after the loop.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class objective_tests
{
    [Fact]
    public void a_friendly_tank_pushes_the_cart_along_its_rail_to_the_win_screen()
    {
        play.quiet_match();
        cart_script cart = play.find<cart_script>();
        Vector3 start = cart.transform.position;
        // an enemy in the cart's box does not move it
        tank_stats enemy = play.place("Mk.L Enemy", start, 0);
        // Its bot driver is turned off so the enemy stays in the box for the two seconds.
        enemy.GetComponentInChildren<bot_driver>().enabled = false;
        play.run("wait 2");
        Assert.Equal(start, cart.transform.position);
        Object.Destroy(enemy.gameObject);

        // The name set here is the one the end card lists.
        AAA.username = "Ann";
        tank_stats mine = play.spawn();
        play.run("key Alpha1", "wait 0.1");
        for (int i = 0; i < 600 && !AAA.GAMEOVER; i++)
        {
            // Aiming one unit past the cart along its forward, with a near distance of 1.5, keeps
            // the tank pushing the cart instead of stopping at it.
            play.drive_toward(mine, cart.transform.position + cart.transform.forward, 1.5f);
        }
        Assert.True(cart.transform.position.z > start.z + 80);
        Assert.True(cart.WIN.activeSelf);
        Assert.True(AAA.GAMEOVER);
        end_card_ui card = cart.WIN.GetComponent<end_card_ui>();
        // The score board shows the score as a whole number, and the damage board reads 0 because
        // no shot was fired.
        Assert.Equal("Ann - " + (int)AAA.SCORE + "\n", card.scoreboard.text);
        Assert.True(AAA.SCORE > 5);
        Assert.Equal("Ann - 0\n", card.damageboard.text);

        // in a room the win goes to every player through an RPC
        play.start();
        play.run("click multiplayer", "wait 1");
        cart = play.find<cart_script>();
        cart.progress = cart.rail.positionCount;
        play.run("wait 0.1");
        Assert.True(cart.WIN.activeSelf);
        Assert.False(cart);
    }

    [Fact]
    public void the_timer_counts_down_and_at_zero_the_match_is_lost()
    {
        play.match();
        // A new match shows 09:59 after its first half second.
        Assert.Contains("text timer: 09:59", play.run("show"));
        tank_stats mine = play.spawn();
        play.run("key Alpha2", "wait 0.1");
        timer clock = play.find<timer>();
        // 125.5 s shows as 02:05, because 125 whole seconds are 2 minutes and 5 seconds.
        clock.time = 125.5f;
        Assert.Contains("text timer: 02:05", play.run("wait 0.1", "show"));
        // From 1 s the clock runs out within 1.5 s. Then the lose screen shows, time stops with
        // timeScale 0, and all driving and gun scripts are removed.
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
        // main_menu on the end card returns to join room, and a new offline match then starts with
        // GAMEOVER cleared and a full timer between 599 and 600.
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
        tank_stats tank = play.spawn();
        float ground_y = tank.transform.position.y;
        play.run("key Alpha1", "wait 0.1");
        // The tank drives straight at the teleporter until it is lifted above y 5. It must then be
        // within 2 units of teleport_to and land back at its starting ground height.
        for (int i = 0; i < 600 && tank.transform.position.y < 5; i++)
        {
            play.drive_toward(tank, porter.transform.position, 0);
        }
        Assert.True(Vector3.Distance(porter.teleport_to, tank.transform.position) < 2);
        play.run("wait 2");
        Assert.Equal(ground_y, tank.transform.position.y, 3);
    }

    [Fact]
    public void a_tank_driven_into_a_prop_gives_it_one_rigidbody_as_heavy_as_its_volume()
    {
        play.quiet_match();
        tank_stats tank = play.spawn();
        play.run("key Alpha1", "wait 0.1");
        // The crate nearest the spawned tank starts with no rigidbody.
        destructible_script crate = Object.FindObjectsOfType<destructible_script>().OrderBy(c => Vector3.Distance(c.transform.position, tank.transform.position)).First();
        Assert.Null(crate.GetComponent<Rigidbody>());
        // Driving continues until contact adds a rigidbody. A second later there must still be
        // only one, with mass 8, and the crate must rest at y 1.
        for (int i = 0; i < 600 && !crate.GetComponent<Rigidbody>(); i++)
        {
            play.drive_toward(tank, crate.transform.position, 0);
        }
        play.run("wait 1");
        Assert.Single(crate.gameObject.GetComponents<Rigidbody>());
        Assert.Equal(8, crate.GetComponent<Rigidbody>().mass);
        Assert.Equal(1, crate.transform.position.y, 3);
    }

    [Fact]
    public void the_marker_faces_the_camera_and_keeps_its_size_on_screen_at_60_and_80()
    {
        play.quiet_match();
        // the cart stays put, as a bot's waypoint probe in its box would push it
        Object.Destroy(play.find<cart_script>());
        play.run("wait 0.1");
        marker_script marker = play.find<marker_script>();
        Camera cam = Camera.main;
        // The distance from the camera is taken once. The marker copies the camera's forward and
        // scales to ogsize.x * dist * 0.1.
        float dist = Vector3.Distance(marker.transform.position, cam.transform.position);
        Assert.Equal(cam.transform.forward, marker.transform.forward);
        Assert.Equal(marker.ogsize.x * dist * 0.1f, marker.transform.localScale.x, 3);
        // At a field of view of 70 the scale is zero, while at 80 the marker has the same size as
        // at the start.
        cam.fieldOfView = 70;
        play.run("wait 0.1");
        Assert.Equal(Vector3.zero, marker.transform.localScale);
        cam.fieldOfView = 80;
        play.run("wait 0.1");
        Assert.Equal(marker.ogsize.x * dist * 0.1f, marker.transform.localScale.x, 3);
    }
}
