/*
 * Checks bots and infantry by driving a match through the play helpers and asserting on the state
 * that results. Each fact starts a match, places tanks or people, advances simulated time with
 * wait commands, and then asserts on bot_driver, bot_gunner, person_script and the static tank and
 * people lists of enable_controls. Only the first fact uses match and its waves; the rest start
 * from quiet_match and place what they need. When a tank's side is changed or a person is
 * instantiated directly, REFRESH_TANKLIST is called before the bots are checked.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class bot_tests
{
    [Fact]
    public void waves_bring_bot_tanks_and_infantry_up_to_their_caps()
    {
        // Before any wave arrives, a fresh match holds one tank on each side and no infantry.
        play.match();
        Assert.Single(enable_controls.FRIENDLY_TANKS);
        Assert.Single(enable_controls.RED_TANKS);
        Assert.Empty(enable_controls.ALL_PEOPLE);

        // After three seconds of waves there are 1 to 7 people and 2 to 5 red tanks.
        play.run("wait 3");
        Assert.InRange(enable_controls.ALL_PEOPLE.Length, 1, 7);
        Assert.InRange(enable_controls.RED_TANKS.Count, 2, 5);
        // all of them land on the ground
        play.run("wait 3");
        // Tanks settle at a height of 0.8 to two decimals, and people between 0.7 and 1.
        Assert.All(enable_controls.RED_TANKS.Concat(enable_controls.FRIENDLY_TANKS), t => Assert.Equal(0.8f, t.transform.position.y, 2));
        Assert.All(enable_controls.ALL_PEOPLE, p => Assert.InRange(p.transform.position.y, 0.7f, 1));

        // over the cap, the next wave adds no tank
        for (int i = 0; i < 6; i++)
        {
            play.place("Mk.L Enemy", new Vector3(i * 20, 1, 300), 0);
        }
        int red = enable_controls.RED_TANKS.Count;
        play.run("wait 10");
        Assert.Equal(red, enable_controls.RED_TANKS.Count);
    }

    [Fact]
    public void a_bot_drives_to_a_waypoint_near_its_target_that_it_can_reach()
    {
        play.quiet_match();
        // a pen around the bot: every waypoint outside it is blocked
        play.wall(new Vector3(0, 2, 9), new Vector3(19, 5, 1));
        play.wall(new Vector3(0, 2, -9), new Vector3(19, 5, 1));
        play.wall(new Vector3(9, 2, 0), new Vector3(1, 5, 19));
        play.wall(new Vector3(-9, 2, 0), new Vector3(1, 5, 19));
        // The target stands 60 ahead, well outside the pen. It becomes an enemy only after it is
        // placed, so the list is refreshed.
        tank_stats target = play.place("Sidewinder", new Vector3(0, 1, 60), 0);
        target.enemy = true;
        enable_controls.REFRESH_TANKLIST();
        tank_stats bot = play.place("Mk.L Friendly", new Vector3(0, 1, 0), 0);
        bot_driver driver = bot.GetComponentInChildren<bot_driver>();
        // The loop runs at most 200 steps of 0.1 s, 20 s in all, and ends once the bot is within 4
        // of a destination it is driving to. nearest starts at 100, so a bot that never drives
        // fails the final range check.
        float nearest = 100;
        for (int i = 0; i < 200 && nearest > 4; i++)
        {
            play.run("wait 0.1");
            if (driver.isDriving)
            {
                // Every destination chosen while driving must lie inside the walls' outer faces on
                // both axes.
                Assert.InRange(Mathf.Abs(driver.destination.x), 0, 9.5f);
                Assert.InRange(Mathf.Abs(driver.destination.z), 0, 9.5f);
                nearest = Vector3.Distance(driver.destination, bot.transform.position);
            }
        }
        Assert.InRange(nearest, 0, 4);
    }

    [Fact]
    public void a_bot_that_stops_near_its_target_turns_to_face_it()
    {
        play.quiet_match();
        tank_stats target = play.place("Mk.Light", new Vector3(-8, 1, 0), 0);
        tank_stats bot = play.place("Sidewinder Enemy", new Vector3(0, 1, 0), 0);
        bot_driver driver = bot.GetComponentInChildren<bot_driver>();
        play.run("wait 0.5");
        // its waypoint search ends with a waypoint to the right, its target to the left
        driver.CancelInvoke();
        driver.start_drive_to(new Vector3(30, 1, 0));
        play.run("wait 3");
        // Three seconds later the bot has stopped and faces the target within 31 degrees, though
        // its waypoint lay the opposite way.
        Assert.False(driver.isDriving);
        Assert.InRange(Vector3.Angle(bot.transform.forward, target.transform.position - bot.transform.position), 0, 31);
    }

    [Fact]
    public void a_flipped_bot_rights_itself_after_five_seconds()
    {
        play.quiet_match();
        tank_stats bot = play.place("Mk.L Enemy", new Vector3(0, 1, 0), 0);
        play.run("wait 0.1");
        // A roll of 180 degrees about z turns the tank upside down, so transform.up points down.
        bot.transform.rotation = Quaternion.Euler(0, 0, 180);
        // Still upside down at 4.6 s after placing, it must be upright, with up.y over 0.99, one
        // second later; the two checks bracket the five seconds.
        play.run("wait 4.5");
        Assert.True(bot.transform.up.y < 0);
        play.run("wait 1");
        Assert.True(bot.transform.up.y > 0.99f);
    }

    [Fact]
    public void a_type_1_bot_stops_every_5_to_15_seconds()
    {
        play.quiet_match();
        tank_stats bot = play.place("Sidewinder Enemy", new Vector3(0, 1, 0), 0);
        bot_driver driver = bot.GetComponentInChildren<bot_driver>();
        play.run("wait 0.1");
        // A point 10000 ahead cannot be reached in 15 s. If the bot is not driving then, it
        // stopped on its own rather than by arriving.
        driver.start_drive_to(new Vector3(0, 1, 10000));
        play.run("wait 15");
        Assert.False(driver.isDriving);
    }

    [Fact]
    public void a_bot_gunner_targets_the_nearest_opposing_tank_and_hits_it()
    {
        play.quiet_match();
        // two still enemies: player tanks taken by the other side
        tank_stats far = play.place("Mk.Light", new Vector3(0, 1, 60), 180);
        tank_stats near = play.place("Mk.Light", new Vector3(10, 1, 30), 180);
        far.enemy = near.enemy = true;
        tank_stats bot = play.place("Mk.L Friendly", new Vector3(0, 1, 0), 0);
        // Every plate of the near tank gets zero thickness so the bot's shots at it can do damage.
        // The far tank keeps its armour.
        foreach (armor a in near.GetComponentsInChildren<armor>())
        {
            a.thickness = 0;
        }
        // the bot stays where it is
        bot.GetComponentInChildren<bot_driver>().enabled = false;
        bot_gunner gunner = bot.GetComponentInChildren<bot_gunner>();
        play.run("wait 0.1");
        Assert.Equal(near.gameObject, gunner.targeting);
        // offset_up must differ from 100 once a target is chosen.
        Assert.NotEqual(100, gunner.offset_up);
        // Waits in one-second steps, at most 20, until the near tank has lost hp. The far tank
        // must end with full hp.
        for (int i = 0; i < 20 && near.hp_counter.hp == near.max_hp; i++)
        {
            play.run("wait 1");
        }
        Assert.True(near.hp_counter.hp < near.max_hp);
        Assert.Equal(far.max_hp, far.hp_counter.hp);
    }

    [Fact]
    public void a_friendly_bot_targets_infantry_within_500()
    {
        play.quiet_match();
        tank_stats bot = play.place("Mk.L Friendly", new Vector3(0, 1, 0), 0);
        // This person is 600 away, beyond the 500 reach, so after a refresh and a short wait the
        // gunner has no target.
        GameObject far = Object.Instantiate(Resources.Load<GameObject>("TANKS/person"), new Vector3(0, 1, 600), Quaternion.identity);
        enable_controls.REFRESH_TANKLIST();
        play.run("wait 0.1");
        Assert.Null(bot.GetComponentInChildren<bot_gunner>().targeting);
        GameObject near = Object.Instantiate(Resources.Load<GameObject>("TANKS/person"), new Vector3(0, 1, 50), Quaternion.identity);
        enable_controls.REFRESH_TANKLIST();
        // find_new_target is called directly instead of waiting for the gunner to search again.
        bot.GetComponentInChildren<bot_gunner>().find_new_target();
        Assert.Equal(near, bot.GetComponentInChildren<bot_gunner>().targeting);
    }

    // Infantry against a player's tank that stands still.
    static (tank_stats tank, person_script person) infantry(Vector3 person_at)
    {
        play.quiet_match();
        tank_stats tank = play.place("Mk.Light", new Vector3(0, 1, 0), 0);
        person_script person = Object.Instantiate(Resources.Load<GameObject>("TANKS/person"), person_at, Quaternion.identity).GetComponent<person_script>();
        play.run("wait 0.05");
        return (tank, person);
    }

    [Fact]
    public void infantry_chase_the_nearest_opposing_tank_and_fire_when_in_reach()
    {
        (tank_stats tank, person_script person) = infantry(new Vector3(0, 1, 30));
        // At 30 away the person has picked the tank, its sound is playing, and it has fired a
        // bullet not flagged isFake.
        Assert.Equal(tank.gameObject, person.target);
        Assert.True(person.GetComponent<AudioSource>().isPlaying);
        Assert.Contains(Object.FindObjectsOfType<bullet_script>(), b => !b.isFake);
        // With following_closest set, half a second toward the tank at z 0 takes the person from z
        // 30 to about 29. Precision 0 accepts 28.5 up to 29.5.
        person.following_closest = true;
        play.run("wait 0.5");
        Assert.Equal(29, person.transform.position.z, 0);

        (tank, person) = infantry(new Vector3(0, 1, 150));
        Assert.False(person.GetComponent<AudioSource>().isPlaying);
    }

    [Fact]
    public void infantry_die_at_zero_hp_or_below_minus_10()
    {
        (tank_stats tank, person_script person) = infantry(new Vector3(0, 1, 30));
        // Setting hp to 0 destroys the person within 0.05 s, and Unity's bool conversion is false
        // for a destroyed object.
        person.hp.hp = 0;
        play.run("wait 0.05");
        Assert.False(person);
        (tank, person) = infantry(new Vector3(0, 1, 30));
        // Dropping it to y -11, below -10, destroys it too.
        person.transform.position = new Vector3(0, -11, 30);
        play.run("wait 0.05");
        Assert.False(person);
    }

    // The player drives a tank of that mass at a person standing 30 units ahead, until they meet.
    static person_script run_over(float mass)
    {
        play.quiet_match();
        tank_stats tank = play.spawn();
        // Only the rigidbody's mass differs between the two runs.
        tank.GetComponent<Rigidbody>().mass = mass;
        play.run("key Alpha1", "wait 0.1");
        // The person stands 30 ahead of the tank and 0.1 above the tank's origin.
        person_script person = Object.Instantiate(Resources.Load<GameObject>("TANKS/person"), tank.transform.position + new Vector3(0, 0.1f, 30), Quaternion.identity).GetComponent<person_script>();
        // unarmed, so no shot of its own at close range can touch its hp
        Object.Destroy(person.GetComponent<person_gun>());
        // Takes up to 100 drive steps, ending early once the person is gone or within 2 of the
        // tank.
        for (int i = 0; i < 100 && person && Vector3.Distance(person.transform.position, tank.transform.position) > 2; i++)
        {
            play.drive_toward(tank, person.transform.position, 0);
        }
        return person;
    }

    [Fact]
    public void a_tank_driven_into_infantry_crushes_them_unless_at_most_twice_their_mass()
    {
        // At mass 20000 the person is gone after the drive. At 160 it survives with hp 10.
        Assert.False(run_over(20000));
        person_script person = run_over(160);
        Assert.Equal(10, person.hp.hp);
    }
}
