/*
 * Registers each scene by name with a builder that makes its objects in code; game.start loads
 * "join room" after this registration. Every builder begins with common. common adds AAA, an event
 * system, the named canvas with messages and the settings panel, and returns the canvas for the
 * rest to build on. "join room" is the main menu, my_tanks and shop are only the common part, and
 * SampleScene is the match. The builders take clips and prefabs from prefabs, so prefabs.build_all
 * has to run before any scene loads, as it does in game.start.
 */
using Photon.Pun;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The scenes, each built in code with the project's own components wired as the scripts expect.
/// </summary>
public static class scenes
{
    public static void add_all()
    {
        // game.start loads this scene by this exact name.
        UnityEngine.SceneManagement.SceneManager.add("join room", join_room_scene);
        UnityEngine.SceneManagement.SceneManager.add("my_tanks", () => menu_page("my_tanks"));
        UnityEngine.SceneManagement.SceneManager.add("shop", () => menu_page("shop"));
        UnityEngine.SceneManagement.SceneManager.add("SampleScene", match_scene);
    }

    // What every scene has: the saved data, the event system, a canvas with messages and the
    // settings panel.
    static Transform common(string canvas_name)
    {
        parts.obj("AAA", null, typeof(AAA));
        parts.obj("event_system", null, typeof(EventSystem));
        Transform canvas = parts.ui(canvas_name, null, typeof(Canvas)).transform;
        parts.ui("messages", canvas, typeof(MESSAGES));
        settings_script s = parts.ui("settings_menu", canvas).AddComponent<settings_script>();
        s.everything = parts.ui("settings_panel", s.transform);
        Transform panel = s.everything.transform;
        s.current_sens = parts.text("current_sens", panel, "");
        // Sensitivity runs from 0.1 to 10 and the three volumes from 0 to 1. Each slider calls its
        // settings setter when its value changes.
        s.sliderSens = parts.slider("sensitivity", panel, 0.1f, 10, s.set_sens);
        s.sliderMaster = parts.slider("master_volume", panel, 0, 1, s.set_master_vol);
        s.sliderMusic = parts.slider("music_volume", panel, 0, 1, s.set_music_vol);
        s.sliderSfx = parts.slider("sfx_volume", panel, 0, 1, s.set_sfx_vol);
        parts.button("home", panel, "Home", s.go_home);
        // Named settings_quit, while the menu's own button is quit, so find can tell them apart by
        // name. By label both read Quit, and the first one found wins.
        parts.button("settings_quit", panel, "Quit", s.quit);
        return canvas;
    }

    static void join_room_scene()
    {
        Transform canvas = common("menu");
        parts.obj("coin_giver", null, typeof(coin_giver));
        // Here the menu camera is the MainCamera; in the match the spectator has that tag.
        parts.obj("menu_camera", null, new Vector3(0, 2, -8), typeof(Camera), typeof(mainmen_cam)).tag = "MainCamera";
        parts.obj("menu_turret", null, new Vector3(0, 1.7f, 0), typeof(mainmen_turret));
        parts.audio(parts.obj("menu_music", null), "menu music").gameObject.AddComponent<music_script>().for_menu = true;

        GameObject menu = parts.obj("menu_scripts", null, typeof(join_room));
        game_starter starter = menu.AddComponent<game_starter>();
        starter.joiner = menu.GetComponent<join_room>();
        starter.name_input = parts.input("name", canvas);
        // The name is read when the button is clicked, so text typed into the name field before
        // that is used.
        starter.multiplayer_button = parts.button("multiplayer", canvas, "Multiplayer", () => starter.startgame(starter.name_input.text));
        starter.sandbox_button = parts.button("sandbox", canvas, "Sandbox", () => starter.sandbox(starter.name_input.text));
        parts.button("offline", canvas, "Offline", starter.offline);
        parts.button("credits", canvas, "Credits", starter.credits);
        parts.button("settings", canvas, "Settings", starter.settings);
        parts.button("my_tanks", canvas, "My tanks", starter.go_my_tanks);
        parts.button("shop", canvas, "Shop", starter.go_shop);
        parts.button("quit", canvas, "Quit", starter.quit);
        credits_script credits = parts.ui("credits_panel", canvas).AddComponent<credits_script>();
        parts.text("credits_text", credits.transform, "Credits");
        parts.button("credits_back", credits.transform, "Back", credits.back);
        starter.go_credits = credits.gameObject;
    }

    // my_tanks and shop have no script of their own: the settings panel leads back.
    static void menu_page(string name)
    {
        common(name);
    }

    static void match_scene()
    {
        Transform hud = common("hud");
        parts.obj("coin_giver", null, typeof(coin_giver));
        // A box 10 high centred at y -5 spans -10 to 0, so its top is at y 0.
        GameObject ground = parts.obj("ground", null, new Vector3(0, -5, 0), typeof(Terrain), typeof(BoxCollider));
        ground.transform.localScale = new Vector3(2000, 10, 2000);
        ground.isStatic = true;
        parts.audio(parts.obj("match_music", null), "match music").gameObject.AddComponent<music_script>();
        GameObject minimap_cam = parts.obj("minimap_camera", null, new Vector3(0, 300, 0), typeof(Camera));
        parts.obj("minimap", null, typeof(minimap_script)).GetComponent<minimap_script>().the_cam = minimap_cam;
        world_listener_script listener = parts.obj("world_listener", null, typeof(Camera), typeof(world_listener_script)).GetComponent<world_listener_script>();
        listener.layer_for_all_cams = -1;

        // Placed before the controls, so their first tank list holds the starting bots.
        parts.obj("enemy_spawner", null, typeof(enemy_spawner));
        GameObject spectator = parts.obj("spectator", null, typeof(Camera), typeof(spectator_cam_script));
        spectator.tag = "MainCamera";
        enable_controls ec = parts.obj("controls", null, typeof(PhotonView)).AddComponent<enable_controls>();
        // The tank list gets its own Canvas under the controls object.
        parts.ui("tank_list", ec.transform, typeof(Canvas));
        ec.spectator = spectator;
        ec.black_fade_anim = parts.image("black_fade", hud).gameObject.AddComponent<Animation>();
        ec.list_button_template = prefabs.tank_button;
        ec.SELECTION_BUTTONS = parts.ui("selection", hud);
        // spawn_tank and random_tank sit under the selection object that the controls hold as
        // SELECTION_BUTTONS.
        parts.button("spawn_tank", ec.SELECTION_BUTTONS.transform, "Spawn tank", ec.spawn_new_tank);
        parts.button("random_tank", ec.SELECTION_BUTTONS.transform, "Random tank", ec.spawn_random);
        ec.join_text = parts.text("join_text", ec.SELECTION_BUTTONS.transform, "Choose a tank, then 1 to drive or 2 to aim").gameObject;
        ec.SOUND_OBJ = prefabs.sound_obj;
        // The seat buttons get no click action here. Their labels name the keys 0, 1 and 2.
        ec.control_buttons = new[]
        {
            parts.button("leave_seat", hud, "0 - Leave", null),
            parts.button("driver_seat", hud, "1 - Driver", null),
            parts.button("gunner_seat", hud, "2 - Gunner", null),
        };
        ec.killfeed_local = parts.text("killfeed", hud, "");
        // These must be the names of the two player kinds in prefabs, which are registered under
        // TANKS/.
        ec.tank_names = new[] { "Mk.Light", "Sidewinder" };

        Image marker = parts.image("hit_marker", hud);
        // No field points at the hit marker, only this tag.
        marker.gameObject.tag = "HIT MARKER";
        parts.audio(marker.gameObject, "hit marker");
        marker.gameObject.AddComponent<HIT_MARKER>();
        Image flash = parts.image("damage_flash", hud);
        parts.audio(flash.gameObject, "damage");
        TAKING_DAMAGE taking = flash.gameObject.AddComponent<TAKING_DAMAGE>();
        // Both clips come from the SFX entries that prefabs registers.
        taking.local_clip_damage = Resources.Load<AudioClip>("SFX/damage");
        taking.local_clip_bounce = Resources.Load<AudioClip>("SFX/bounce");
        tank_info_ui info = parts.ui("tank_info", hud).AddComponent<tank_info_ui>();
        info.ctrls = ec;
        info.hp_slider = parts.slider("hp_slider", info.transform, 0, 1, null);
        info.fill_hp_slider = parts.image("hp_fill", info.hp_slider.transform);
        info.hp_text = parts.text("hp_text", info.transform, "");
        info.hp_lost_text = parts.text("hp_lost_text", info.transform, "");

        chat_script chat = parts.ui("chat_box", hud, typeof(PhotonView)).AddComponent<chat_script>();
        chat.chatText = parts.text("chat", chat.transform, "");
        chat.input = parts.input("chat_input", chat.transform);

        timer clock = parts.ui("timer", hud, typeof(PhotonView), typeof(Text)).AddComponent<timer>();
        clock.timer_text = clock.GetComponent<Text>();
        clock.max_time = 600;
        // The timer holds the loss card, and the cart holds the win card.
        clock.lose = end_card("lose", hud, false);

        GameObject cart = parts.obj("cart", null, new Vector3(20, 1, 35), typeof(BoxCollider), typeof(PhotonView));
        cart.GetComponent<BoxCollider>().size = new Vector3(4, 3, 6);
        cart.GetComponent<BoxCollider>().isTrigger = true;
        cart_script cs = cart.AddComponent<cart_script>();
        cs.rail = parts.obj("rail", null, typeof(LineRenderer)).GetComponent<LineRenderer>();
        cs.rail.positionCount = 4;
        // The rail starts at the cart's own position, then runs to z 60, 90 and 130 while x moves
        // from 20 to 40.
        cs.rail.SetPositions(new[] { new Vector3(20, 1, 35), new Vector3(20, 1, 60), new Vector3(40, 1, 90), new Vector3(40, 1, 130) });
        cs.WIN = end_card("win", hud, true);
        parts.obj("cart_marker", cart.transform, new Vector3(0, 6, 0), typeof(marker_script));

        GameObject porter = parts.obj("teleporter", null, new Vector3(-60, 1, 40), typeof(BoxCollider));
        porter.transform.localScale = new Vector3(4, 4, 4);
        porter.GetComponent<BoxCollider>().isTrigger = true;
        // A trigger box 4 across at (-60, 1, 40) that sends to (60, 10, 40).
        porter.AddComponent<teleporter>().teleport_to = new Vector3(60, 10, 40);
        Vector3[] props = { new Vector3(10, 1, 60), new Vector3(-20, 1, 70), new Vector3(35, 1, 45) };
        foreach (Vector3 at in props)
        {
            // One 2 by 2 by 2 crate at each of the three props positions.
            GameObject crate = parts.obj("crate", null, at, typeof(BoxCollider), typeof(destructible_script));
            crate.transform.localScale = new Vector3(2, 2, 2);
        }
    }

    // The end card: WIN's panel ends the match as a win, the timer's as a loss.
    static GameObject end_card(string name, Transform hud, bool win)
    {
        // Each end card has a PhotonView, and only the win card also gets WIN.
        GameObject panel = parts.ui(name, hud, typeof(PhotonView));
        if (win)
            panel.AddComponent<WIN>();
        end_card_ui card = panel.AddComponent<end_card_ui>();
        parts.text("result", panel.transform, win ? "Victory" : "Time is up");
        card.scoreboard = parts.text("scoreboard", panel.transform, "");
        card.damageboard = parts.text("damageboard", panel.transform, "");
        parts.audio(panel, win ? "victory" : "defeat");
        // Both cards name this button main_menu and label it Main menu.
        parts.button("main_menu", panel.transform, "Main menu", card.return_to_main_menu);
        // The card is built hidden and handed back to the timer or the cart.
        panel.SetActive(false);
        return panel;
    }
}
