/*
 * Drives the player's tank with key, mouse, scroll and wait commands and checks the gun, the
 * crosshair, the armour readout and the damage shots deal. Most facts start from
 * gunner_facing_target, which seats the player as gunner with a still Sidewinder 30 units ahead.
 * They read the screen through the text the show command returns. Hits change static state in AAA,
 * HIT_MARKER and TAKING_DAMAGE, so the fact that checks score and damage totals resets AAA's
 * counters first.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class gunnery_tests
{
    // The player in the gunner seat of a spawned tank, with a still target 30 units ahead, facing it.
    static (tank_stats mine, gun_script gun, tank_stats target) gunner_facing_target()
    {
        play.quiet_match();
        tank_stats mine = play.spawn();
        // Turned 180 degrees so its front faces the player's tank.
        tank_stats target = play.place("Sidewinder", mine.transform.position + new Vector3(0, 0, 30), 180);
        play.run("key Alpha2", "wait 0.5");
        return (mine, mine.GUNNER_CTRLS.GetComponentInChildren<gun_script>(), target);
    }

    static armor plate(tank_stats tank, string name)
    {
        // Transform.Find gives null when no child has that name. A plate is looked up on the hull
        // first and under the turret if it isn't found there.
        return tank.transform.Find(name) ? tank.transform.Find(name).GetComponent<armor>() : tank.transform.Find("turret/" + name).GetComponent<armor>();
    }

    [Fact]
    public void the_mouse_turns_the_view_the_turret_follows_and_the_scope_zooms()
    {
        (tank_stats mine, gun_script gun, tank_stats target) = gunner_facing_target();
        Transform turret = mine.transform.Find("turret");
        // After the mouse move the camera angle is 60. The turret has turned at most 45 degrees a
        // second over 0.5 s, which is 22.5, with one degree of slack, and it reaches 60 three
        // seconds later.
        play.run("mouse 1 0 0.5", "show");
        Assert.Equal(60, gun.camangle, 1);
        Assert.InRange(turret.localEulerAngles.y, 1, 45 * 0.5f + 1);
        play.run("wait 3");
        Assert.Equal(60, turret.localEulerAngles.y, 0);

        // LeftShift enters the scope at a field of view of 15 and shows the vignette.
        play.run("key LeftShift", "show");
        Assert.Equal(15, gun.guncam.fieldOfView);
        Assert.True(gun.scope_vignette.activeSelf);
        // a notch of the wheel zooms a tenth in or out
        play.run("scroll 1", "show");
        // Zooming in gives 15 × 0.9 = 13.5 and zooming out gives 13.5 × 1.1 = 14.85, so the two
        // notches do not cancel.
        Assert.Equal(13.5f, gun.guncam.fieldOfView, 3);
        play.run("scroll -1", "show");
        Assert.Equal(14.85f, gun.guncam.fieldOfView, 3);
        // Mouse1 leaves the scope and restores 60.
        play.run("key Mouse1", "show");
        Assert.Equal(60, gun.guncam.fieldOfView);
        Assert.False(gun.scope_vignette.activeSelf);

        // a gun with no camera set uses the one on its own object
        play.quiet_match();
        // The change is made on the prefab as loaded from Resources, so the tank spawned next
        // carries the null camera.
        Resources.Load<GameObject>("TANKS/Mk.Light").GetComponentInChildren<gun_script>(true).guncam = null;
        mine = play.spawn();
        play.run("key Alpha2", "wait 0.1");
        gun = mine.GetComponentInChildren<gun_script>();
        Assert.Equal(gun.GetComponent<Camera>(), gun.guncam);
        // This gun also has a scope sensitivity of 1 and leaves the cursor locked.
        Assert.Equal(1, gun.scope_sens);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
    }

    [Fact]
    public void the_crosshair_sits_where_the_gun_points_and_grows_after_a_shot()
    {
        (tank_stats mine, gun_script gun, tank_stats target) = gunner_facing_target();
        Transform muzzle = gun.shot_loc.transform;
        // The crosshair must sit within 0.01 of the first point a ray from the muzzle, along its
        // forward, hits.
        Physics.Raycast(muzzle.position, muzzle.forward, out RaycastHit hit, 1000);
        Transform crosshair = gun.crosshair.real_crosshair.transform;
        Assert.True((crosshair.position - (muzzle.position + muzzle.forward * hit.distance)).magnitude < 0.01f);
        float size = crosshair.localScale.x;
        // Firing for 0.05 s makes the crosshair grow past 1.5 times its earlier size.
        play.run("key Mouse0 0.05", "show");
        Assert.True(crosshair.localScale.x > size * 1.5f);
    }

    [Fact]
    public void the_thickness_readout_shows_the_angled_armour_and_is_empty_off_armour()
    {
        (tank_stats mine, gun_script gun, tank_stats target) = gunner_facing_target();
        // Facing the plate square on, the readout shows its 75mm.
        Assert.Contains("text thickness: 75mm", play.run("show"));
        // Turning the target 60 degrees off square and sliding it until turret_front lines up with
        // the muzzle keeps the ray on that plate. The readout becomes 75 / cos 60° = 75 / 0.5 =
        // 150mm.
        target.transform.rotation = Quaternion.Euler(0, 180 + 60, 0);
        target.transform.position += new Vector3(gun.shot_loc.transform.position.x - plate(target, "turret_front").transform.position.x, 0, 0);
        Assert.Contains("text thickness: 150mm", play.run("wait 0.2", "show"));
        Text thickness = mine.GetComponentInChildren<ui_thickness_text>().text;
        // Red falls and green rises as the gun's pen nears the 150mm. A pen of 120 would give red
        // 0.2 and green 0.8.
        Assert.Equal(1 - gun.pen / 150, thickness.color.r, 0.01f);
        Assert.Equal(gun.pen / 150, thickness.color.g, 0.01f);

        // Lifted 50 up, the target is off the ray, so the readout is empty.
        target.transform.position += new Vector3(0, 50, 0);
        Assert.Contains("text thickness: \n", play.run("wait 0.2", "show"));
    }

    [Fact]
    public void a_penetrating_shot_deals_damage_scores_marks_and_leaves_a_hole()
    {
        (tank_stats mine, gun_script gun, tank_stats target) = gunner_facing_target();
        armor front = plate(target, "turret_front");
        // A 10mm plate is thin enough for the gun's shot to penetrate here.
        front.thickness = 10;
        AAA.SCORE = 0;
        AAA.DAMAGE = 0;
        play.run("key Mouse0", "wait 0.05");
        Assert.Equal(target.max_hp - gun.damage, target.hp_counter.hp);
        Assert.True(HIT_MARKER.pic.enabled);
        Assert.Equal(Color.white, HIT_MARKER.pic.color);
        // Score rises by a tenth of the damage, and the damage total by its integer part.
        Assert.Equal((gun.damage / 10f, (int)gun.damage), (AAA.SCORE, AAA.DAMAGE));
        Assert.NotNull(front.GetComponentInChildren<bullet_hole_script>());
        // Firing also leaves a bullet flagged isFake in the scene.
        Assert.Contains(Object.FindObjectsOfType<bullet_script>(), b => b.isFake);
        // The reload bar has shrunk from the top, with offsetMax.y below -1.
        Assert.True(gun.reload_bars.rect.offsetMax.y < -1);

        Assert.Contains("text reload_text: RELOADING...3", play.run("show"));
        // A second shot during the reload does no damage.
        play.run("key Mouse0", "wait 0.05");
        Assert.Equal(target.max_hp - gun.damage, target.hp_counter.hp);
        // The countdown reads 3 just after firing, 1 two seconds on, and READY a second after
        // that. At READY the bar is full again and a third shot deals damage.
        Assert.Contains("text reload_text: RELOADING...1", play.run("wait 2", "show"));
        Assert.Contains("text reload_text: READY", play.run("wait 1", "show"));
        Assert.Equal(0, gun.reload_bars.rect.offsetMax.y);
        play.run("key Mouse0", "wait 0.05");
        Assert.Equal(target.max_hp - 2 * gun.damage, target.hp_counter.hp);
    }

    [Fact]
    public void a_track_hit_under_100_damage_is_halved()
    {
        (tank_stats mine, gun_script gun, tank_stats target) = gunner_facing_target();
        // Moving the target 1.7 across and 1.4 up puts its track in the line of fire.
        target.transform.position += new Vector3(1.7f, 1.4f, 0);
        play.run("wait 0.2", "key Mouse0", "wait 0.05");
        // The halving truncates: a damage of 75 would take 37 hp.
        Assert.Equal(target.max_hp - (int)(gun.damage / 2), target.hp_counter.hp);
    }

    [Fact]
    public void a_shot_that_fails_thins_the_plate_and_ricochets()
    {
        (tank_stats mine, gun_script gun, tank_stats target) = gunner_facing_target();
        armor front = plate(target, "turret_front");
        // At 1e9 the plate holds. hp stays the same, and the failed shot takes 5% of the damage
        // off the thickness.
        front.thickness = 1e9f;
        play.run("key Mouse0", "wait 0.05");
        Assert.Equal(target.max_hp, target.hp_counter.hp);
        Assert.Equal(1e9f - gun.damage * 0.05f, front.thickness);
        Assert.Equal(Color.black, HIT_MARKER.pic.color);
        Assert.True(HIT_MARKER.pic.enabled);
        // The ricochet sound plays within 0.5 of the impact point, with a minimum distance of 15
        // and the effects volume, and is gone after 2.1 s.
        sound_obj_script sound = Object.FindObjectOfType<sound_obj_script>();
        Assert.Equal("ricochet", sound.sound.name);
        Physics.Raycast(gun.shot_loc.transform.position, gun.shot_loc.transform.forward, out RaycastHit hit, 1000);
        Assert.True(Vector3.Distance(hit.point, sound.transform.position) < 0.5f);
        Assert.Equal((15, AAA.sfx_vol), (sound.GetComponent<AudioSource>().minDistance, sound.GetComponent<AudioSource>().volume));
        play.run("wait 2.1");
        Assert.False(sound);
    }

    [Fact]
    public void hits_on_the_players_tank_flash_the_screen_and_add_up_the_damage()
    {
        (tank_stats mine, gun_script gun, tank_stats target) = gunner_facing_target();
        // Damage to the player's own tank flashes the screen at once. Hits of 12 and 5 add up to
        // -17 on both the HUD and the tank label, the flash is off a second later, and the text
        // clears 2.5 s after that.
        mine.hp_counter.take_damage(12);
        Assert.True(TAKING_DAMAGE.pic.enabled);
        mine.hp_counter.take_damage(5);
        Assert.Contains("text hp_lost_text: -17", play.run("wait 1", "show"));
        Assert.Equal("-17", mine.GetComponentInChildren<tank_label_ui>().lost_hp_text.text);
        Assert.False(TAKING_DAMAGE.pic.enabled);
        Assert.Contains("text hp_lost_text: \n", play.run("wait 2.5", "show"));

        // a bot's shot that ricochets off the player's tank flashes black
        foreach (armor a in mine.GetComponentsInChildren<armor>())
        {
            a.thickness = 1e9f;
        }
        // A bot 30 behind, with its driver off, is left to fire. The loop waits up to 40
        // quarter-seconds, 10 s in all, for the flash.
        tank_stats bot = play.place("Mk.L Enemy", mine.transform.position + new Vector3(0, 0, -30), 0);
        bot.GetComponentInChildren<bot_driver>().enabled = false;
        for (int i = 0; i < 40 && !TAKING_DAMAGE.pic.enabled; i++)
        {
            play.run("wait 0.25");
        }
        Color flash = TAKING_DAMAGE.pic.color;
        // The flash is black, the clip is bounce, and hp is still 17 below max from the earlier
        // hits.
        Assert.Equal((0f, 0f, 0f), (flash.r, flash.g, flash.b));
        Assert.Equal("bounce", TAKING_DAMAGE.sound.clip.name);
        Assert.Equal(mine.max_hp - 17, mine.hp_counter.hp);
    }

    [Fact]
    public void a_destroyed_tank_is_announced_burns_and_is_removed()
    {
        // quiet_match returns the controls, whose spectator object is checked once the tank is
        // gone.
        enable_controls controls = play.quiet_match();
        AAA.username = "Ann";
        tank_stats mine = play.spawn();
        play.run("key Alpha1", "wait 0.1");
        // Zero hp ends the tank within 0.1 s. Then the counter reads 9999, the killfeed names the
        // owner, the driver_seat button is gone, driving is removed and the roof takes the dead
        // material.
        mine.hp_counter.hp = 0;
        string screen = play.run("wait 0.1", "show");
        Assert.Equal(9999, mine.hp_counter.hp);
        Assert.Contains("text killfeed: Ann's Mk.Light destroyed", screen);
        Assert.DoesNotContain("button driver_seat", screen);
        Assert.Null(mine.GetComponentInChildren<tank_driving_script>());
        Assert.Equal("ded tank", mine.transform.Find("roof").GetComponent<MeshRenderer>().material.name);
        Assert.Equal(20, Object.FindObjectOfType<bang_script>().size);
        Assert.Equal("explode", Object.FindObjectOfType<sound_obj_script>().sound.name);

        // Five seconds later the tank object is destroyed and out of ALL_TANKS, and the spectator
        // object is active.
        play.run("wait 5");
        Assert.False(mine);
        Assert.DoesNotContain(mine, enable_controls.ALL_TANKS);
        Assert.True(controls.spectator.activeSelf);

        tank_stats bot = play.place("Mk.L Enemy", new Vector3(0, 5, 50), 0);
        play.run("wait 0.1");
        // Negative hp ends a tank too. The bot's killfeed line has an empty name before its type,
        // and the bot loses its gun as well as its driving.
        bot.hp_counter.hp = -5;
        Assert.Contains("text killfeed:  Mk.L Enemy destroyed", play.run("wait 0.1", "show"));
        Assert.Null(bot.GetComponentInChildren<tank_driving_script>());
        Assert.Null(bot.GetComponentInChildren<gun_script>());
    }

    [Fact]
    public void the_driver_machine_gun_swings_toward_the_aim_within_20_degrees()
    {
        play.quiet_match();
        tank_stats mine = play.spawn();
        play.run("key Alpha1", "wait 0.1");
        Transform mg = mine.transform.Find("mg");
        // Moving the mouse without Mouse1 held leaves the machine gun pointing straight ahead.
        play.run("mouse 5 0 1", "show");
        Assert.Equal(Vector3.forward, mg.forward);
        // With Mouse1 held, the mouse move swings the gun, but only to 20 degrees in yaw and 20 in
        // pitch.
        play.run("key Mouse1 1", "mouse 5 -1 1", "show");
        Assert.Equal(20, Vector3.Angle(Vector3.forward, new Vector3(mg.forward.x, 0, mg.forward.z)), 0);
        Assert.Equal(20, Vector3.Angle(mg.forward, new Vector3(mg.forward.x, 0, mg.forward.z)), 0);
    }
}
