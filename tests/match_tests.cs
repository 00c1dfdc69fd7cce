/*
 * Drives offline and room matches through the play helper and then asserts on scene objects. The
 * helper starts the game, types commands such as key, click, wait and show, and returns the screen
 * text. The tests cover the tank list and its seat icons, the number keys that enter and leave
 * seats, driving a tank and righting it when flipped, the spectator camera, and the minimap,
 * listener, orientation display and hp box. Each test starts its own run, so the objects it finds
 * belong to that run, and the show output is matched as plain lines of text.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class match_tests
{
    [Fact]
    public void spawned_tanks_are_listed_with_seat_icons_and_the_spectator_follows_the_selected_one()
    {
        // play.match starts a fresh run, clicks offline and waits half a second, so the join text
        // is checked before any tank exists.
        enable_controls controls = play.match();
        Assert.False(controls.join_text.activeSelf);
        tank_stats tank = play.spawn();
        Assert.Equal("Mk.Light", tank.TANK_NAME);
        // Single fails if no button or more than one button holds this tank, so the list must gain
        // exactly one button for the spawned tank.
        tank_select_button button = Object.FindObjectsOfType<tank_select_button>().Single(b => b.assigned_tank == tank);
        // Three seat images are expected for this tank, and only the first is lit right after
        // spawning.
        Assert.Equal(new[] { true, false, false }, button.seat_imgs.Select(i => i.enabled));
        Assert.True(controls.join_text.activeSelf);
        // After two seconds the main camera must be within 10 units of the spawned tank, which
        // shows the spectator has moved to the selected one.
        play.run("wait 2");
        Assert.True(Vector3.Distance(Camera.main.transform.position, tank.transform.position) < 10);

        // Clicking random_tank adds a second tank and selects it, so controls.stats must change
        // and the list grows to two buttons.
        play.run("click random_tank", "wait 0.1");
        Assert.NotEqual(tank, controls.stats);
        Assert.Contains(controls.stats.TANK_NAME, controls.tank_names);
        Assert.Equal(2, Object.FindObjectsOfType<tank_select_button>().Length);
    }

    [Fact]
    public void number_keys_take_and_leave_the_driver_and_gunner_seats()
    {
        enable_controls controls = play.match();
        // with no tank chosen the keys do nothing
        TextWriter stderr = System.Console.Error;
        StringWriter errors = new StringWriter();
        System.Console.SetError(errors);
        play.run("key Alpha1", "key Alpha2", "wait 0.1");
        System.Console.SetError(stderr);
        Assert.Equal("", errors.ToString());

        tank_stats tank = play.spawn();
        // Key 1 takes the driver seat: driver controls come on, the spectator and selection
        // buttons go off, and the black fade animation plays.
        play.run("key Alpha1", "show");
        Assert.True(tank.DRIVER_CTRLS.activeSelf);
        Assert.False(controls.spectator.activeSelf);
        Assert.False(controls.SELECTION_BUTTONS.activeSelf);
        Assert.True(controls.black_fade_anim.enabled && controls.black_fade_anim.isPlaying);

        // Key 2 moves the same player to the gunner seat and turns the driver controls off; key 0
        // then leaves the tank, which brings the spectator and selection buttons back.
        play.run("key Alpha2", "show");
        Assert.True(tank.GUNNER_CTRLS.activeSelf);
        Assert.False(tank.DRIVER_CTRLS.activeSelf);
        play.run("key Alpha0", "show");
        Assert.False(tank.GUNNER_CTRLS.activeSelf);
        Assert.True(controls.spectator.activeSelf && controls.SELECTION_BUTTONS.activeSelf);

        // With hp forced to 9999, pressing 1 is expected not to give driver controls.
        tank.hp_counter.hp = 9999;
        play.run("key Alpha1", "show");
        Assert.False(tank.DRIVER_CTRLS.activeSelf);
    }

    [Fact]
    public void in_a_room_seats_are_marked_and_a_taken_seat_cannot_be_taken()
    {
        play.start();
        play.run("type name Ann", "click multiplayer", "wait 1");
        tank_stats tank = play.spawn();
        // In the room the driver_seat button line has no (off) mark until the seat is taken; after
        // key 1 the local actor number 1 sits in crew slot 0 and the button reads (off).
        Assert.Contains("button driver_seat\n", play.run("show"));
        string screen = play.run("key Alpha1", "wait 0.1", "show");
        Assert.Equal(1, tank.crew_actor_nr[0]);
        Assert.Contains("button driver_seat (off)", screen);
        // The tank's label shows the name typed on the menu.
        Assert.Equal("Ann", tank.GetComponentInChildren<tank_label_ui>(true).text_username.text);

        // another player sits in the gunner seat
        tank.update_crew(1, 2);
        // update_crew(1, 2) put actor 2 in slot 1, so key 2 is refused and the player keeps the
        // driver controls.
        play.run("key Alpha2", "show");
        Assert.False(tank.GUNNER_CTRLS.activeSelf);
        Assert.True(tank.DRIVER_CTRLS.activeSelf);
    }

    [Fact]
    public void driving_moves_turns_and_reverses_the_tank_and_r_rights_it_when_flipped()
    {
        // no bots, as one in the tank's way would hold it up where it lands
        play.quiet_match();
        tank_stats tank = play.spawn();
        // The tank is entered as driver first so that W, A, S and D reach its driving script.
        play.run("key Alpha1", "wait 0.1");
        tank_driving_script drive = tank.GetComponentInChildren<tank_driving_script>();
        AudioSource engine = tank.GetComponent<AudioSource>();
        Vector3 start = tank.transform.position;
        // play.hold steps the engine frame by frame with W down. The pitch read after 10 frames is
        // compared with the pitch after 110 more, so it must rise as the tank keeps driving, and
        // both track texture offsets must have moved forward.
        play.hold(10, KeyCode.W);
        float slow_pitch = engine.pitch;
        play.hold(110, KeyCode.W);
        Assert.True(engine.pitch > slow_pitch);
        Assert.True(tank.transform.position.z > start.z + 5);
        Assert.True(drive.right_track_mat.mainTextureOffset.y > 0 && drive.left_track_mat.mainTextureOffset.y > 0);

        // Three seconds with no keys let the tank settle before the turn is measured.
        play.run("wait 3");
        float yaw = tank.transform.eulerAngles.y;
        play.run("key D 1", "wait 0.1");
        // Holding D for one second turns the hull 40 degrees to the right, rounded to whole
        // degrees. A for the same time turns it back, and S for one second moves it more than one
        // unit backward along z.
        Assert.Equal(40, Mathf.DeltaAngle(yaw, tank.transform.eulerAngles.y), 0);
        play.run("key A 1", "wait 0.1");
        Assert.Equal(yaw, tank.transform.eulerAngles.y, 0);
        float z = tank.transform.position.z;
        play.run("key S 1", "wait 0.1");
        Assert.True(tank.transform.position.z < z - 1);

        // R lifts a flipped tank upright for a second, then it falls back to the ground, here clear
        // of the props
        float ground_y = tank.transform.position.y;
        // Placing it at z -50 with a roll of 180 degrees turns it upside down, which shows the
        // press R prompt.
        tank.transform.position = new Vector3(0, ground_y, -50);
        tank.transform.rotation = Quaternion.Euler(0, 90, 180);
        play.run("wait 0.1");
        Assert.True(drive.press_r_image.activeSelf);
        // After R and 0.9 s the hull must be upright (up.y above 0.99) and raised 1.5 to 2 units,
        // with the prompt gone; 1.5 s later it is back at ground height to three decimals.
        play.run("key R", "wait 0.9");
        Assert.True(tank.transform.up.y > 0.99f);
        Assert.InRange(tank.transform.position.y, ground_y + 1.5f, ground_y + 2);
        Assert.False(drive.press_r_image.activeSelf);
        play.run("wait 1.5");
        Assert.Equal(ground_y, tank.transform.position.y, 3);
    }

    [Fact]
    public void the_spectator_overlooks_the_field_and_turns_with_a_mouse_button_held()
    {
        play.match();
        spectator_cam_script spectator = play.find<spectator_cam_script>();
        // The spectator starts from a fixed position before any tank exists.
        Assert.Equal(new Vector3(0, 11.77f, -26.8f), Camera.main.transform.position);
        play.spawn();
        // mouse 5 0 1 moves the mouse with no button held, which leaves the angle at 0.
        play.run("mouse 5 0 1", "show");
        Assert.Equal(0, spectator.angleInDegrees);
        // Holding Mouse1 during the same move gives 600 degrees, and the camera's yaw wraps it to
        // 600 - 360 = 240.
        play.run("key Mouse1 1", "mouse 5 0 1", "show");
        Assert.Equal(600, spectator.angleInDegrees, 1);
        Assert.Equal(240, spectator.transform.eulerAngles.y, 1);
    }

    [Fact]
    public void minimap_listener_orientation_and_hp_box_follow_what_they_show()
    {
        play.match();
        GameObject minimap = play.find<minimap_script>().the_cam;
        Assert.False(minimap.activeSelf);
        // The minimap camera is on only while M is held: it is on after M is held for half a
        // second and off 0.1 s after release.
        play.run("key M 0.5", "show");
        Assert.True(minimap.activeSelf);
        play.run("wait 0.1");
        Assert.False(minimap.activeSelf);

        tank_stats tank = play.spawn();
        // Taking the gunner seat makes the listener camera copy the main camera's position and
        // field of view.
        play.run("key Alpha2", "wait 0.5");
        Camera listener = play.find<world_listener_script>().this_cam;
        Assert.Equal(Camera.main.transform.position, listener.transform.position);
        Assert.Equal(Camera.main.fieldOfView, listener.fieldOfView);

        // the camera looks 40 degrees right of the hull, and the turret has turned to it
        tank.transform.rotation = Quaternion.Euler(0, 30, 0);
        // With the hull at yaw 30 and the gun camera angle at 70, the orientation display's hull
        // turns by 70 - 30 = 40 and its turret stays at 0.
        tank.GetComponentInChildren<gun_script>().camangle = 70;
        // At a quarter of max hp the box colour must be red 0.75 and green 0.25, that is, one
        // minus the hp fraction and the fraction itself.
        tank.hp_counter.hp = tank.max_hp / 4f;
        play.run("wait 1.5");
        tank_orientation_ui orientation = tank.GetComponentInChildren<tank_orientation_ui>();
        Assert.Equal(40, Mathf.DeltaAngle(0, orientation.ui_tank.transform.eulerAngles.z), 1);
        Assert.Equal(0, Mathf.DeltaAngle(0, orientation.ui_turret.transform.eulerAngles.z), 1);
        Color box = tank.GetComponentInChildren<ui_hp_box_fill_script>().pic.color;
        Assert.Equal((0.75f, 0.25f), (box.r, box.g));
    }
}
