/*
 * Tests room behaviour under Photon: joining the coop and sandbox rooms, the chat, a player
 * leaving, the master's timer reaching a joiner, a hit, a kill and a board line in a room, and
 * serialization through PhotonStream. Most tests begin with room, which types Ann's name and
 * clicks a room button, and the join and leave commands bring in and remove a second player, Bob.
 * The last test writes a component's state into a writing stream and hands the bytes to another
 * copy through a reading stream, as the network would.
 */
using System.Linq;
using Photon.Pun;
using UnityEngine;
using Xunit;

public class network_tests
{
    // The player Ann in a room, its match's first frames run.
    static enable_controls room(string button)
    {
        play.start();
        // The one-second wait runs the frames in which the room is joined, before enable_controls
        // is looked up.
        play.run("type name Ann", "click " + button, "wait 1");
        return play.find<enable_controls>();
    }

    [Fact]
    public void multiplayer_joins_the_coop_room_and_greets_in_the_chat()
    {
        room("multiplayer");
        Assert.Equal("SampleScene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.Equal("coop", PhotonNetwork.CurrentRoom.Name);
        // The chat line for a lone player joining gives the player count and Ann's greeting.
        Assert.Contains("text chat: [System] 1 total players online. | [System] Ann joined.\n", play.run("show"));
    }

    [Fact]
    public void the_sandbox_room_stays_open_with_no_enemies_and_no_end()
    {
        room("sandbox");
        Assert.Equal("sandbox", PhotonNetwork.CurrentRoom.Name);
        // Even after 65 s the sandbox has no spawner, cart, timer or marker, no enemy tanks or
        // people, and no game over.
        play.run("wait 65");
        Assert.Null(play.find<enemy_spawner>());
        Assert.Null(play.find<cart_script>());
        Assert.Null(play.find<timer>());
        Assert.Null(play.find<marker_script>());
        Assert.Empty(enable_controls.RED_TANKS);
        Assert.Empty(enable_controls.ALL_PEOPLE);
        Assert.False(AAA.GAMEOVER);
    }

    [Fact]
    public void return_opens_the_chat_sends_a_line_and_the_chat_hides_when_idle()
    {
        room("multiplayer");
        chat_script chat = play.find<chat_script>();
        // Return with the chat closed opens an empty input.
        Assert.Contains("input chat_input: \n", play.run("key Return", "show"));
        play.run("type chat_input hello", "key Return", "show");
        // New lines go at the top, so Ann's message comes before the system lines, and sending
        // closes the input.
        Assert.StartsWith("Ann: hello\n[System]", chat.chatText.text);
        Assert.False(chat.input.gameObject.activeSelf);

        // Pressing Return twice with nothing typed opens and closes the input without adding a
        // line.
        play.run("key Return", "wait 0.1", "key Return", "wait 0.1");
        Assert.False(chat.input.gameObject.activeSelf);
        Assert.StartsWith("Ann: hello\n", chat.chatText.text);
        Assert.True(chat.chatText.enabled);
        // After five idle seconds the chat text is hidden.
        play.run("wait 5");
        Assert.False(chat.chatText.enabled);
    }

    [Fact]
    public void a_leaving_player_frees_its_seats_and_the_empty_tanks_are_removed()
    {
        room("sandbox");
        tank_stats tank = play.spawn();
        tank_stats other = play.spawn();
        play.run("join Bob");

        // Bob drives the tank, then leaves
        tank.update_crew(0, 2);
        play.run("leave Bob", "show");
        Assert.Equal(new[] { -1, -1 }, tank.crew_actor_nr);
        Assert.StartsWith("[System] Player disconnected.\n", play.find<chat_script>().chatText.text);
        // The tank remains right after the leave and is gone 1.1 s later, as is the other tank,
        // which never had any crew.
        Assert.True(tank);
        play.run("wait 1.1");
        Assert.False(tank);
        Assert.False(other);
    }

    [Fact]
    public void the_master_sends_its_remaining_time_to_a_joining_player()
    {
        room("multiplayer");
        timer clock = play.find<timer>();
        // Bob's join changes the local clock. The assert admits only 122.9 to 123, below the 123.7
        // set here, so the time was overwritten during the join.
        clock.time = 123.7f;
        play.run("join Bob");
        Assert.Equal(2, PhotonNetwork.CurrentRoom.PlayerCount);
        Assert.InRange(clock.time, 122.9f, 123);
    }

    [Fact]
    public void in_a_room_a_hit_a_kill_and_a_board_line_each_land_once()
    {
        room("multiplayer");
        // DAMAGE is cleared first so it counts only this shot.
        AAA.DAMAGE = 0;
        tank_stats mine = play.spawn();
        // The target stands 30 units ahead, turned 180 degrees to face the shooter, and zero
        // armour thickness lets the shot apply the gun's full damage.
        tank_stats target = play.place("Sidewinder", mine.transform.position + new Vector3(0, 0, 30), 180);
        foreach (armor a in target.GetComponentsInChildren<armor>())
        {
            a.thickness = 0;
        }
        // Key 2 takes the gunner seat and Mouse0 fires once; the target must lose exactly
        // gun.damage, and DAMAGE must equal its whole part.
        play.run("key Alpha2", "wait 0.5", "key Mouse0", "wait 0.1");
        gun_script gun = mine.GetComponentInChildren<gun_script>();
        Assert.Equal(target.max_hp - gun.damage, target.hp_counter.hp);
        Assert.Equal((int)gun.damage, AAA.DAMAGE);

        // Setting hp to 0 must produce one killfeed line naming Ann's Sidewinder.
        target.hp_counter.hp = 0;
        Assert.Contains("text killfeed: Ann's Sidewinder destroyed\n", play.run("wait 0.1", "show"));

        timer clock = play.find<timer>();
        GameObject lose = clock.lose;
        // Letting the timer run out shows the lose card, whose damage board lists Ann with the
        // damage counted above.
        clock.time = 0.1f;
        play.run("wait 0.5");
        Assert.Equal("Ann - " + AAA.DAMAGE + "\n", lose.GetComponent<end_card_ui>().damageboard.text);
    }

    [Fact]
    public void rotation_and_cart_progress_cross_to_another_copy_through_the_stream()
    {
        play.quiet_match();
        Transform sender = play.place("Sidewinder", new Vector3(0, 1, 0), 0).transform.Find("turret");
        Transform receiver = play.place("Sidewinder", new Vector3(10, 1, 0), 0).transform.Find("turret");
        sender.localEulerAngles = new Vector3(0, 45.7f, 0);
        receiver.localEulerAngles = new Vector3(10, 0, 5);
        // A writing stream collects the sender's turret rotation and its bytes feed a reading
        // stream on the receiver. The receiver ends at (0, 45, 0), so the 0.7 is dropped and its
        // own x and z tilt are replaced.
        PhotonStream stream = new PhotonStream(true, null);
        sender.GetComponent<sync_rotation>().OnPhotonSerializeView(stream, new PhotonMessageInfo());
        receiver.GetComponent<sync_rotation>().OnPhotonSerializeView(new PhotonStream(false, stream.ToArray()), new PhotonMessageInfo());
        Assert.Equal(new Vector3(0, 45, 0), receiver.localEulerAngles);

        cart_script cart = play.find<cart_script>();
        // The copy is made before progress changes, so only the stream can give it the value 3.
        cart_script copy = Object.Instantiate(cart.gameObject).GetComponent<cart_script>();
        cart.progress = 3;
        stream = new PhotonStream(true, null);
        cart.OnPhotonSerializeView(stream, new PhotonMessageInfo());
        copy.OnPhotonSerializeView(new PhotonStream(false, stream.ToArray()), new PhotonMessageInfo());
        Assert.Equal(3, copy.progress);
    }
}
