/*
 * Makes the game's assets in code and registers them under the paths the game loads them by. These
 * are sixteen empty clips under SFX, a material, and, inside the callback given to
 * Engine.build_asset, the effects, bullets, message, sound object, list button, seven tanks and
 * the person. Order inside the callback matters, because later builders read static fields set by
 * earlier ones. bang takes smoke, shot reads bang, and tank and person read bang and bullet.
 * sound_obj and tank_button stay public so that scenes can hand them to the match controls.
 */
using Photon.Pun;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The prefabs and placeholder assets that the game loads by path or takes as a field. Art is blank: a
/// clip is one second of nothing, a material only a name.
/// </summary>
public static class prefabs
{
    /// <summary>
    /// Set inside the build callback and read by shot and tank, so both must run after it.
    /// </summary>
    static GameObject bang;
    static GameObject bullet;
    /// <summary>
    /// Set before the callback and given to every tank's driving script.
    /// </summary>
    static Material track;
    public static GameObject sound_obj;
    public static GameObject tank_button;

    /// <summary>
    /// Each name here is registered as SFX/ plus the name, and parts.audio and the scenes load
    /// clips by these names.
    /// </summary>
    static readonly string[] clips = { "ricochet", "ricochet light", "explode", "cannon", "heavy cannon", "autocannon", "rifle",
        "hit marker", "damage", "bounce", "message", "engine", "menu music", "match music", "victory", "defeat" };

    // What each tank is: the player's two, then the bots that enemy_spawner loads by name.
    struct kind
    {
        public string name;
        public bool bot;
        public bool enemy;
        /// <summary>
        /// Passed on to bot_driver.type, and 0 unless set.
        /// </summary>
        public int type;
        public int hp;
        public float speed;
        /// <summary>
        /// front and side are armour thicknesses. tank derives the rear, roof and turret front from
        /// them.
        /// </summary>
        public float front;
        public float side;
        public float damage;
        public float pen;
        public float reload;
        public string clip;
    }

    /// <summary>
    /// Seven kinds. Only the first two have bot false, and the match scene lists exactly these two
    /// names as the tanks a player can spawn.
    /// </summary>
    static readonly kind[] tanks =
    {
        new kind { name = "Mk.Light", hp = 100, speed = 12, front = 40, side = 20, damage = 30, pen = 70, reload = 3, clip = "cannon" },
        new kind { name = "Sidewinder", hp = 150, speed = 9, front = 60, side = 30, damage = 45, pen = 90, reload = 5, clip = "heavy cannon" },
        new kind { name = "Mk.L Friendly", bot = true, hp = 100, speed = 12, front = 40, side = 20, damage = 30, pen = 70, reload = 3, clip = "cannon" },
        new kind { name = "Mk.L Enemy", bot = true, enemy = true, hp = 100, speed = 12, front = 40, side = 20, damage = 30, pen = 70, reload = 3, clip = "cannon" },
        new kind { name = "Sidewinder Enemy", bot = true, enemy = true, type = 1, hp = 150, speed = 9, front = 60, side = 30, damage = 45, pen = 90, reload = 5, clip = "heavy cannon" },
        new kind { name = "Boat Machine Enemy", bot = true, enemy = true, type = 2, hp = 200, speed = 6, front = 90, side = 40, damage = 60, pen = 120, reload = 6, clip = "heavy cannon" },
        new kind { name = "Mk.I Enemy", bot = true, enemy = true, hp = 60, speed = 14, front = 20, side = 10, damage = 15, pen = 40, reload = 1.5f, clip = "autocannon" },
    };

    public static void build_all()
    {
        foreach (string c in clips)
            Resources.add("SFX/" + c, AudioClip.Create(c, 44100, 1, 44100, false));
        Resources.add("ded tank", new Material("ded tank"));
        track = new Material("track");
        Engine.build_asset(() =>
        {
            // smoke is not registered; it is reachable only through bang's smoke field.
            GameObject smoke = parts.obj("smoke", null, typeof(SpriteRenderer), typeof(smoke_script));
            bang = parts.obj("bang", null, typeof(SpriteRenderer));
            bang.AddComponent<bang_script>().smoke = smoke;
            // The real bullet stays a field for the guns, and only the fake one can be loaded by
            // path.
            bullet = shot("bullet", false);
            Resources.add("bullet fake", shot("bullet fake", true));
            Resources.add("bullet hole", parts.obj("bullet hole", null, typeof(SpriteRenderer), typeof(bullet_hole_script)));
            GameObject message = parts.ui("message", null, typeof(Text));
            parts.audio(message, "message");
            message.AddComponent<single_message>();
            Resources.add("message", message);
            sound_obj = parts.obj("sound", null, typeof(AudioSource), typeof(sound_obj_script));
            tank_button = list_button();
            foreach (kind k in tanks)
                Resources.add("TANKS/" + k.name, tank(k));
            Resources.add("TANKS/person", person());
        });
    }

    static GameObject shot(string name, bool fake)
    {
        GameObject go = parts.obj(name, null, typeof(LineRenderer));
        // Only the fake bullet gets a PhotonView.
        if (fake)
            go.AddComponent<PhotonView>();
        bullet_script b = go.AddComponent<bullet_script>();
        b.isFake = fake;
        b.bang = bang;
        return go;
    }

    static GameObject list_button()
    {
        Button b = parts.button("tank_button", null, "", null);
        tank_select_button select = b.gameObject.AddComponent<tank_select_button>();
        // The click goes to the tank_select_button on the same object.
        b.onClick.AddListener(select.clicked);
        select.seat_imgs = new[] { parts.image("crew_2", b.transform), parts.image("driver_taken", b.transform), parts.image("gunner_taken", b.transform) };
        return b.gameObject;
    }

    // One builder for every tank, its root at the middle of the hull: hull plates, a turret
    // with its gun, a label, and the seats (the player's driver and gunner seats, or a bot's
    // driver with its gunner below it).
    static GameObject tank(kind k)
    {
        GameObject root = parts.obj(k.name, null, typeof(Rigidbody), typeof(PhotonView), typeof(hp_script));
        // Mass is 20000 for every kind; only armour, speed and the gun differ.
        root.GetComponent<Rigidbody>().mass = 20000;
        tank_stats stats = root.AddComponent<tank_stats>();
        stats.TANK_NAME = k.name;
        stats.bot = k.bot;
        stats.enemy = k.enemy;
        stats.view = root.GetComponent<PhotonView>();
        stats.max_hp = k.hp;
        stats.max_speed = k.speed;
        // Acceleration is a third of top speed: 12 gives 4, and 6 gives 2.
        stats.acc = k.speed / 3;
        stats.traverse_speed = 40;
        stats.max_crew = 2;
        stats.explosion = bang;
        parts.audio(root, "engine");
        root.AddComponent<tank_engine_sound>();

        Transform t = root.transform;
        // For Mk.Light (front 40, side 20) this gives front 40, rear 15, roof 10, each track 20
        // and turret front 50.
        parts.plate("front_plate", t, new Vector3(0, 0, 2.5f), new Vector3(3, 1.2f, 0.2f), k.front);
        parts.plate("rear_plate", t, new Vector3(0, 0, -2.5f), new Vector3(3, 1.2f, 0.2f), k.side * 0.75f);
        parts.plate("roof", t, new Vector3(0, 0.65f, 0), new Vector3(3, 0.1f, 4.8f), k.side * 0.5f);
        // The tracks are armour plates marked isTrack. Their renderers also go to the driving
        // script, which gets the track material with them.
        MeshRenderer left = parts.plate("left_track", t, new Vector3(-1.7f, -0.2f, 0), new Vector3(0.4f, 1.2f, 5.2f), k.side).GetComponent<MeshRenderer>();
        MeshRenderer right = parts.plate("right_track", t, new Vector3(1.7f, -0.2f, 0), new Vector3(0.4f, 1.2f, 5.2f), k.side).GetComponent<MeshRenderer>();
        left.GetComponent<armor>().isTrack = true;
        right.GetComponent<armor>().isTrack = true;
        // The turret has sync_y set and the gun sync_x. They become the gun script's horizontal
        // and vertical objects below.
        GameObject turret = parts.obj("turret", t, new Vector3(0, 0.7f, 0), typeof(PhotonView));
        turret.AddComponent<sync_rotation>().sync_y = true;
        parts.plate("turret_front", turret.transform, new Vector3(0, 0.5f, 1.1f), new Vector3(2, 1, 0.2f), k.front * 1.25f);
        GameObject gun = parts.obj("gun", turret.transform, new Vector3(0, 0.5f, 1.2f));
        gun.AddComponent<sync_rotation>().sync_x = true;
        GameObject muzzle = parts.obj("muzzle", gun.transform, new Vector3(0, 0, 2.5f));
        GameObject sight = parts.obj("sight", turret.transform, new Vector3(0, 1.2f, 0));
        GameObject mg = parts.obj("mg", t, new Vector3(0.8f, 0.3f, 2.6f));
        label(stats);
        // The probe comes before the bot's driver, so its Start has run when the driver places it.
        GameObject probe = k.bot ? parts.obj("waypoint", t, typeof(BoxCollider)) : null;

        GameObject driver = parts.obj("driver", t);
        tank_driving_script drive = driver.AddComponent<tank_driving_script>();
        drive.bot = k.bot;
        drive.tank_view = stats.view;
        drive.track_mat = track;
        drive.track_left = new[] { left };
        drive.track_right = new[] { right };
        // A bot's gun script sits on the bot object itself, which has no camera. A player's sits
        // on gun_camera under gunner.
        GameObject gunner = k.bot ? parts.obj("bot", driver.transform) : parts.obj("gunner", t);
        GameObject gun_cam = k.bot ? gunner : parts.obj("gun_camera", gunner.transform, typeof(Camera));
        gun_script g = gun_cam.AddComponent<gun_script>();
        g.bot = k.bot;
        g.turret_views = new[] { turret.GetComponent<PhotonView>() };
        g.damage = k.damage;
        g.pen = k.pen;
        g.shots_per_burst = 1;
        g.reload_time = k.reload;
        g.inaccuracy = 0.2f;
        g.max_inaccuracy = 2;
        g.aim_time = 2;
        g.bullet_size = 0.1f;
        g.recoil_amt = 2;
        g.zoom = 4;
        g.shot_loc = muzzle;
        g.bullet = bullet;
        g.sound = parts.audio(gun_cam, k.clip);
        g.sight_loc = sight;
        g.bang = bang;
        g.obj_horizontal = turret;
        g.obj_vertical = gun;
        g.side_bounds = 360;
        g.vertical_bounds = 20;
        g.horizontal_traverse = 45;
        g.vertical_traverse = 20;
        g.third_person_view = true;
        drive.GUNNER_CTRLS = g;
        // Bots stop here. They get no seat controls in tank_stats, no cameras and no HUD, and
        // g.guncam stays unset.
        if (k.bot)
        {
            // The probe ignores raycasts and is a 3 by 2 by 5 trigger box.
            probe.layer = LayerMask.NameToLayer("Ignore Raycast");
            probe.transform.localScale = new Vector3(3, 2, 5);
            probe.GetComponent<BoxCollider>().isTrigger = true;
            bot_driver bd = gunner.AddComponent<bot_driver>();
            bd.type = k.type;
            bd.enemy = k.enemy;
            bd.waypoint = probe.AddComponent<waypoint_contact>();
            gunner.AddComponent<bot_gunner>().enemy = k.enemy;
            return root;
        }

        stats.DRIVER_CTRLS = driver;
        stats.GUNNER_CTRLS = gunner;
        // Both seats start inactive, along with everything later built under them, cameras and HUD
        // included.
        driver.SetActive(false);
        gunner.SetActive(false);
        GameObject driver_cam = parts.obj("driver_camera", driver.transform, new Vector3(0, 4, -9), typeof(Camera));
        // Both seat cameras are tagged MainCamera, as is the match scene's spectator.
        driver_cam.tag = "MainCamera";
        gun_cam.tag = "MainCamera";
        g.guncam = gun_cam.GetComponent<Camera>();
        drive.press_r_image = parts.image("press_r", driver.transform).gameObject;
        // mg_aim takes the mg's offset. The driver object sits at the hull's origin, so both start
        // at one spot.
        driver_mg_script mg_aim = parts.obj("mg_aim", driver.transform, new Vector3(0.8f, 0.3f, 2.6f)).AddComponent<driver_mg_script>();
        mg_aim.MG = mg;

        // The gunner HUD hangs under gunner, so it is active only while that seat object is.
        Transform hud = parts.ui("gunner_hud", gunner.transform).transform;
        g.scope_vignette = parts.image("scope", hud).gameObject;
        g.reload_bars = parts.ui("reload_bar", hud, typeof(reload_bars_script)).GetComponent<reload_bars_script>();
        g.reload_text = parts.text("reload_text", hud, "").gameObject.AddComponent<reload_text_script>();
        ui_thickness_text thick = parts.text("thickness", hud, "").gameObject.AddComponent<ui_thickness_text>();
        thick.ACTIVE_OBJ = gunner;
        thick.aim_obj = muzzle;
        thick.gun = g;
        // The crosshair gets its own Canvas and two images, and the gun script gets it back
        // through g.crosshair.
        crosshair_ui cross = parts.ui("crosshair", hud, typeof(Canvas)).AddComponent<crosshair_ui>();
        cross.real_crosshair = parts.image("crosshair_real", cross.transform).gameObject;
        cross.fake_crosshair = parts.image("crosshair_fake", cross.transform).gameObject;
        cross.ref_gun = muzzle;
        cross.cam = gun_cam;
        cross.gun = g;
        g.crosshair = cross;
        tank_orientation_ui orient = parts.ui("orientation", hud).AddComponent<tank_orientation_ui>();
        orient.cam = gun_cam;
        orient.main_tank = root;
        orient.turret = turret;
        orient.ui_tank = parts.image("orientation_hull", orient.transform).gameObject;
        orient.ui_turret = parts.image("orientation_turret", orient.transform).gameObject;
        parts.image("hp_box", hud).gameObject.AddComponent<ui_hp_box_fill_script>();
        return root;
    }

    // The name, driver, hp bar and damage taken, floating over the tank.
    static void label(tank_stats stats)
    {
        // The label hangs under the tank root with its own Canvas, and all its parts sit under
        // allobjs.
        tank_label_ui l = parts.ui("label", stats.transform, typeof(Canvas)).AddComponent<tank_label_ui>();
        l.allobjs = parts.ui("label_objs", l.transform);
        Transform at = l.allobjs.transform;
        l.text_tankname = parts.text("label_tank", at, "");
        l.text_username = parts.text("label_driver", at, "");
        l.text_hp = parts.text("label_hp", at, "");
        // The hp bar runs from 0 to 1.
        l.slider_hp = parts.slider("label_hp_bar", at, 0, 1, null);
        l.bg_fill = parts.image("label_hp_back", at);
        l.fill_hp = parts.image("label_hp_fill", at);
        l.lost_hp_text = parts.text("label_lost_hp", at, "");
        l.lost_hp_outline = l.lost_hp_text.gameObject.AddComponent<Outline>();
    }

    static GameObject person()
    {
        GameObject root = parts.obj("person", null, typeof(Rigidbody), typeof(PhotonView), typeof(BoxCollider));
        // A 0.5 by 1.8 by 0.5 box, with a mass of 80 against a tank's 20000.
        root.transform.localScale = new Vector3(0.5f, 1.8f, 0.5f);
        root.GetComponent<Rigidbody>().mass = 80;
        // Zero thickness: every hit goes through to its hp.
        root.AddComponent<armor>();
        root.AddComponent<hp_script>().hp = 10;
        root.AddComponent<person_script>();
        person_gun g = root.AddComponent<person_gun>();
        g.shot_loc = parts.obj("muzzle", root.transform, new Vector3(0, 0.6f, 0));
        // Uses the tanks' bullet, so person must be built after shot.
        g.bullet = bullet;
        parts.audio(root, "rifle");
        return root;
    }
}
