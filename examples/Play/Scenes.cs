/*
 * The scenes that the scripts load, built in code in place of the editor's scene files: only the
 * objects that the scripts look up, bind or hand on, under the names they use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Registers a builder for each scene name and builds that scene's objects in code when it loads.
/// Make, Canvas and Ui create objects by name and slash path, reusing any child that already
/// exists, and Label and MakeButton hang a Text or a wired Button on the path's last object. Menu,
/// Level and LanePrototype set the fields the game's components read, taking prefabs, links and
/// setups from Assets. The menu copies clearStoredDataAtStartup, so that flag must be set before
/// the Menu scene loads.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Set by Program before any scene loads and copied into the GameManager each time Menu builds.
    /// </summary>
    public static bool clearStoredDataAtStartup;

    public static void Register()
    {
        // Only registration happens here; nothing is built until a scene of that name loads. The
        // two tutorial scenes differ only in which handler method their continue button calls.
        Engine.RegisterScene("Menu", Menu);
        Engine.RegisterScene("tutorial", () => Tutorial(h => h.ContinueClicked_Screen1));
        Engine.RegisterScene("Tutorial_02", () => Tutorial(h => h.ContinueClicked_Screen2));
        Engine.RegisterScene("Level_complete", () =>
        {
            // The handler object is a plain root, separate from the canvas that holds the button.
            LevelCompleteMenuHandler handler = Make("level_complete", null).AddComponent<LevelCompleteMenuHandler>();
            MakeButton("continue", Canvas("level_complete_canvas"), handler.ContinueClicked);
        });
        Engine.RegisterScene("Challenge_complete", () =>
        {
            ChallengeMenuHandler handler = Make("challenge_complete", null).AddComponent<ChallengeMenuHandler>();
            Transform canvas = Canvas("challenge_canvas");
            // The handler gets the label's object, not the Text component.
            handler.descriptionText = Label("description", canvas).gameObject;
            MakeButton("continue", canvas, handler.ContinueClicked);
        });
        Engine.RegisterScene("Prize_unlocked", () =>
        {
            PrizeMenuHandler handler = Make("prize_unlocked", null).AddComponent<PrizeMenuHandler>();
            Transform canvas = Canvas("prize_canvas");
            handler.descriptionText = Label("description", canvas).gameObject;
            MakeButton("continue", canvas, handler.ContinueClicked);
        });
        Engine.RegisterScene("Scene_prototype", Level);
        Engine.RegisterScene("Lane_prototype", LanePrototype);
    }

    public static GameObject Make(string name, Transform parent, params Type[] components)
    {
        GameObject go = new GameObject(name, components);
        // Passing false keeps local values, so later localPosition settings are relative to the
        // parent; a null parent leaves the object at the root.
        go.transform.SetParent(parent, false);
        return go;
    }

    static Transform Canvas(string name)
    {
        // A root with a RectTransform, whose name Program.Show leaves out of printed paths.
        return Make(name, null, typeof(RectTransform)).transform;
    }

    static Transform Ui(string path, Transform parent)
    {
        // Each slash-separated segment reuses the existing child of that name or makes a new
        // RectTransform one, so paths sharing a prefix, like the restart menu's
        // score_panel/dialogue_box_01 labels, share those parents. The parent passed in must be
        // non-null.
        foreach (string name in path.Split('/'))
        {
            parent = parent.Find(name) ?? Make(name, parent, typeof(RectTransform)).transform;
        }
        return parent;
    }

    static Text Label(string path, Transform parent)
    {
        // The Text goes on the path's last object.
        return Ui(path, parent).gameObject.AddComponent<Text>();
    }

    static Button MakeButton(string path, Transform parent, Action onClick)
    {
        Button button = Ui(path, parent).gameObject.AddComponent<Button>();
        button.onClick.AddListener(onClick);
        return button;
    }

    static void Menu()
    {
        // GameManager and LevelManager are plain roots, and levelDefinitions is a fresh set from
        // Assets.Levels on every Menu load.
        GameManager gameManager = Make("GameManager", null).AddComponent<GameManager>();
        gameManager.clearStoredDataAtStartup = clearStoredDataAtStartup;
        gameManager.levelDefinitions = Assets.Levels();
        LevelManager levelManager = Make("LevelManager", null).AddComponent<LevelManager>();
        Transform canvas = Canvas("menu_canvas");

        Transform main = Ui("main_menu", canvas);
        // The sound and music toggles report through onValueChanged to the level manager.
        Ui("music", main).gameObject.AddComponent<Toggle>().onValueChanged.AddListener(levelManager.ToggleMusic);
        Ui("sound", main).gameObject.AddComponent<Toggle>().onValueChanged.AddListener(levelManager.ToggleSound);
        MakeButton("play", main, levelManager.StartGame);
        MakeButton("route", main, levelManager.ActivateRouteMenu);
        MakeButton("info", main, levelManager.ActivateInfoMenu);
        MakeButton("exit", main, levelManager.ExitApplication);

        Transform restart = Ui("restart_menu", canvas);
        // Only labels are made for the restart menu's scores; their contents are left for the
        // game's scripts to fill.
        foreach (string text in new[] { "score_panel/dialogue_box_01/text_distance", "score_panel/dialogue_box_01/dialogue_box_03/total_score",
            "score_panel/dialogue_box_01/dialogue_box_02/record_score", "dialogue_box_route_name/route_name",
            "dialogue_box_knock/knock_score", "dialogue_box_knock/knock_total_score", "dialogue_box_ramp/ramp_score",
            "dialogue_box_ramp/ramp_total_score", "dialogue_box_collectables/collectables_score", "dialogue_box_collectables/collectables_total_score" })
        {
            Label(text, restart);
        }
        // Replay loads the race scene by name.
        MakeButton("replay", restart, () => levelManager.LoadScene("Scene_prototype"));
        MakeButton("route", restart, levelManager.ActivateRouteMenu);
        MakeButton("close", restart, levelManager.CloseMenu);

        Transform route = Ui("route_menu 3", canvas);
        // A local ChallengeManager is built only to read the registered challenges, giving one
        // trophy slot per challenge id with medal and gift_box children.
        ChallengeManager challenges = new ChallengeManager();
        challenges.RegisterChallenges();
        foreach (ChallengeBase challenge in challenges.GetChallengeList())
        {
            Transform slot = Ui("trophy_list/Panel/" + challenge.GetId(), route);
            slot.gameObject.AddComponent<ChallengeConnector>().challengeId = challenge.GetId();
            Ui("medal", slot);
            Ui("gift_box", slot);
        }
        // One route slot per level key plus a spare_slot, whose LevelConnector gets an empty key
        // while its button still passes spare_slot to SetLevel. Each foreach pass has its own key,
        // so every lambda sends its own slot's key.
        foreach (string key in gameManager.levelDefinitions.Select(l => l.levelKey).Concat(new[] { "spare_slot" }))
        {
            Transform slot = Ui("route_list/Panel/" + key, route);
            slot.gameObject.AddComponent<LevelConnector>().levelKey = key == "spare_slot" ? string.Empty : key;
            slot.gameObject.AddComponent<Button>().onClick.AddListener(() => levelManager.SetLevel(key));
            // Icon objects are bare RectTransforms, so Show prints each active one as a leaf.
            foreach (string icon in new[] { "env_icon", "env_icon_null", "locked_icon", "trophy" })
            {
                Ui(icon, slot);
            }
        }
        MakeButton("close", route, levelManager.CloseMenu);

        // Ui creates the info panel on the way, so the panel holds nothing but its close button.
        MakeButton("info/close", canvas, levelManager.CloseMenu);
    }

    static void Tutorial(Func<TutorialMenuHandler, Action> onContinue)
    {
        TutorialMenuHandler handler = Make("tutorial", null).AddComponent<TutorialMenuHandler>();
        // onContinue picks the handler method once the handler exists, which lets both tutorial
        // scenes share this builder.
        MakeButton("continue", Canvas("tutorial_canvas"), onContinue(handler));
    }

    static AudioSource Sound(GameObject owner, string clip, bool loop)
    {
        AudioSource source = owner.AddComponent<AudioSource>();
        // Clips are named by string, and the caller decides whether the source loops.
        source.clip = clip;
        source.loop = loop;
        return source;
    }

    /// <summary>
    /// Each follower is its own root pointed at the player through playerObject, with a renderer
    /// but no collider.
    /// </summary>
    static PlayerConnector Follower(string name, GameObject player)
    {
        PlayerConnector connector = Make(name, null).AddComponent<PlayerConnector>();
        connector.playerObject = player;
        connector.gameObject.AddComponent<MeshRenderer>();
        return connector;
    }

    /// <summary>
    /// Builds the race scene: camera rig, HUD, the player with its sounds and scripts, followers,
    /// and the track system with its prefab links and setups. Order matters where a value is read
    /// back, as when control is taken from behaviour.trackControlSystem after that field has been
    /// set.
    /// </summary>
    static void Level()
    {
        // The rig stays at the origin while the camera sits at a local offset; the shake effect
        // goes on the rig, and Program.Show reports shaking whenever the rig has left the origin.
        GameObject rig = Make("camera_rig", null);
        GameObject cameraObject = Make("Main Camera", rig.transform, typeof(Camera));
        cameraObject.tag = "MainCamera";
        cameraObject.transform.localPosition = new Vector3(8f, 12f, -6f);
        rig.AddComponent<CameraShakeEffect>().myCamera = cameraObject.GetComponent<Camera>();

        Transform hud = Canvas("hud");
        Transform batteries = Ui("battery_panel", hud);
        // Makes battery_icon_01 to battery_icon_04 under the battery panel.
        for (int i = 1; i <= 4; i++)
        {
            Ui("battery_icon_0" + i, batteries);
        }
        Transform statistics = Ui("statistics_panel", hud);
        Label("distance_text", statistics);
        Label("time_text", statistics);
        Ui("distance_Bar/cat_icon", hud);
        ((RectTransform)Ui("distance_Bar/distance_bar_fill", hud)).sizeDelta = new Vector2(400f, 20f);
        Ui("end_flag_image", hud);
        GameObject flashingLights = Ui("flashing_lights_screen", hud).gameObject;
        // The flashing lights screen starts inactive and is handed to the behaviour.
        flashingLights.SetActive(false);

        GameObject player = Make("player", null);
        player.AddComponent<MeshRenderer>();
        // The player's collider matches the Car prefab's 1 by 1 by 2 box.
        player.AddComponent<BoxCollider>().size = new Vector3(1f, 1f, 2f);
        SoundSet sounds = player.AddComponent<SoundSet>();
        // Each sound is its own AudioSource on the player, and only the background music loops.
        sounds.backroundMusicAudioSource = Sound(player, "background_music", true);
        sounds.overtakeEffectAudioSource = Sound(player, "overtake", false);
        sounds.knockOutVehicleAudioSource = Sound(player, "knock_out_vehicle", false);
        sounds.eplosionAudioSource = Sound(player, "explosion", false);
        sounds.normalJumpAudioSource = Sound(player, "normal_jump", false);
        sounds.rampDriveOverAudioSource = Sound(player, "ramp_drive_over", false);
        sounds.rampBigJumpAudioSource = Sound(player, "ramp_big_jump", false);

        GameObject jump = Make("jump_animation", null);
        jump.transform.position = new Vector3(0f, 0.503f, 0f);
        jump.AddComponent<Animator>();
        // The jump animation object starts inactive.
        jump.SetActive(false);

        GameObject track = Make("track_control_system", null);
        track.transform.position = new Vector3(0f, 0f, 60f);

        PlayerBehaviour behaviour = player.AddComponent<PlayerBehaviour>();
        behaviour.topEdge = -3f;
        behaviour.bottomEdge = 3f;
        behaviour.sideMoveSpeedTouch = 3f;
        behaviour.numBatteriesAtStart = 2;
        behaviour.drivingSpeed = 20f;
        behaviour.startupAcceleration = 10f;
        behaviour.acceleration = 4f;
        behaviour.deceleration = 8f;
        behaviour.slowDrivingSpeed = 10f;
        behaviour.boostSpeed = 30f;
        behaviour.heightChangeSpeed = 4f;
        behaviour.batteryGuiPanel = batteries.gameObject;
        behaviour.statisticsGuiPanel = statistics.gameObject;
        behaviour.flahingLightsScreen = flashingLights;
        behaviour.jumpAnimationObject = jump;
        // The TrackControlSystem lives on the track object at z 60 and is reached through the
        // behaviour.
        behaviour.trackControlSystem = track.AddComponent<TrackControlSystem>();

        PlayerCollider collider = player.AddComponent<PlayerCollider>();
        collider.enableCollisions = true;
        collider.startUpDisabledTime = 2f;
        // The first of these lookups builds the prefab table if nothing has yet.
        collider.explosionObject = Assets.Prefab("Explosion");
        collider.watermelonExplosionObject = Assets.Prefab("WatermelonExplosion");
        collider.knockAnimationObject = Assets.Prefab("KnockAnimation");
        collider.knockVisualEffect = Assets.Prefab("KnockEffect");
        player.AddComponent<PlayerController>();

        // The shadow, body, boost ball and watermelon are separate followers; the watermelon is
        // also handed to the behaviour.
        Follower("shadow", player).isShadow = true;
        GameObject body = Follower("car_body", player).gameObject;
        Label("animated_shield_icon/Shield_pop/shield_timer_canvas/shield_timer_text", body.transform);
        Make("Sphere", Follower("boost_ball", player).transform);
        PlayerConnector watermelon = Follower("watermelon", player);
        watermelon.isWatermelon = true;
        behaviour.watermelonObject = watermelon.gameObject;

        PrefabLinkDefinitions links = track.AddComponent<PrefabLinkDefinitions>();
        links.keyPrefabLinks = new List<PrefabLinkDefinitions.PrefabKeyLink>();
        // Copies all 16 rows of Assets.Links, so CAR and $CAR both resolve to the Car prefab;
        // LevelEnd has no key and goes to levelEndTrigger instead.
        for (int i = 0; i < Assets.Links.GetLength(0); i++)
        {
            links.keyPrefabLinks.Add(new PrefabLinkDefinitions.PrefabKeyLink { key = Assets.Links[i, 0], prefab = Assets.Prefab(Assets.Links[i, 1]) });
        }
        TrackControlSystem control = behaviour.trackControlSystem;
        control.playerObject = player;
        control.prefabLinkSetup = links;
        control.levelEndTrigger = Assets.Prefab("LevelEnd");
        control.destructionDistance = 80f;
        // The track gets the Random environment, the hand-made traffic and four traffic files.
        control.environmentSetup = Assets.Environment("Random");
        control.trafficSetup = Assets.HandMadeTraffic();
        control.trafficSetupFromCSV = Assets.TrafficFromFiles(new[] { "burbs_1", "burbs_2", "desert_1", "snow_1" });
        // Opened directly, with no GameManager to hand on a level, the track plays its own setups endlessly.
        control.randomizeLevel = GameManager.instance == null;

        // The debug system has FPS shown, so Program.Show prints an fps line in this scene.
        TouchDeviceDebugSystem debug = Make("touch_device_debug_system", null).AddComponent<TouchDeviceDebugSystem>();
        debug.showFPS = true;
        debug.gameCamera = cameraObject.GetComponent<Camera>();
    }

    static void LanePrototype()
    {
        // The three values serve twice, as each Track's z position and as the tracks list given to
        // PlayerLaneUpDown.
        float[] lanes = { -1.5f, 0f, 1.5f };
        for (int i = 0; i < lanes.Length; i++)
        {
            Track lane = Make("lane_" + i, null).AddComponent<Track>();
            lane.transform.position = new Vector3(-10f, 0f, lanes[i]);
            // All lanes share the LaneCar prefab and timing, and only the third lane rotates its
            // vehicles.
            lane.sourceObjects = new List<GameObject> { Assets.Prefab("LaneCar") };
            lane.speed = 4f;
            lane.maxDistance = 20f;
            lane.timeBetweenSpawns = 2f;
            lane.maxObjects = 3;
            lane.rotateVehicles = i == 2;
        }

        GameObject player = Make("lane_player", null);
        player.AddComponent<PlayerLaneUpDown>().tracks = lanes.ToList();
        // Only PlayerLaneUpDown starts enabled, which Program.Show reports as the lane scheme.
        player.AddComponent<PlayerFreeMove>().enabled = false;
        player.AddComponent<PlayerJetpackMove>().enabled = false;
        player.AddComponent<PlayerControlSchemeChanger>();
    }
}
