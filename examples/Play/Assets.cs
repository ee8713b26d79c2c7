/*
 * The game's assets, made in code as the editor would hold them: blank placeholder prefabs under
 * an inactive holder that outlives scene loads, and the environment, traffic and level setups.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// Builds the game's placeholder prefabs on first request and hands out the environment, traffic
/// and level setups that the scenes and the menu read. Prefab is the way into the prefab table. Its
/// first call creates the holder and fills the dictionary through MakePrefabs, whose helpers all
/// parent under that holder and write into that dictionary. The setup builders look their prefabs
/// up through Prefab, so asking for any setup also builds the table. Traffic text is read from a
/// Data folder beside the running program. Every setup call creates fresh ScriptableObject
/// instances instead of reusing earlier ones.
/// </summary>
public static class Assets
{
    /// <summary>
    /// Null until the first Prefab call; the null check is what triggers building, and afterwards
    /// this is the one inactive parent of every prefab, kept across scene loads.
    /// </summary>
    static GameObject holder;
    /// <summary>
    /// Maps a prefab name to its object; a later write under the same name replaces the earlier
    /// entry.
    /// </summary>
    static Dictionary<string, GameObject> prefabs;

    public static GameObject Prefab(string name)
    {
        if (holder == null)
        {
            holder = new GameObject("prefabs");
            // Deactivating the holder leaves every child inactive in the hierarchy, so the
            // placeholders never act as live scene objects.
            holder.SetActive(false);
            UnityEngine.Object.DontDestroyOnLoad(holder);
            prefabs = new Dictionary<string, GameObject>();
            // Must come after the dictionary and holder exist, since every helper MakePrefabs
            // calls parents under holder and writes into prefabs.
            MakePrefabs();
        }
        // An unknown name throws KeyNotFoundException; valid names are those MakePrefabs
        // registers, which include the second column of Links.
        return prefabs[name];
    }

    /// <summary>
    /// Makes a child of holder with the given tag, a box collider of the given size and a renderer.
    /// When properties is non-null it adds TrackObjectProperties named after the prefab and lets
    /// the caller set its flags. Every call in MakePrefabs passes an action, even an empty one, so
    /// all Add prefabs carry that component, which Program.Show reads by Name for its ahead line.
    /// </summary>
    static GameObject Add(string name, string tag, Vector3 size, Action<TrackObjectProperties> properties)
    {
        GameObject go = Scenes.Make(name, holder.transform);
        go.tag = tag;
        go.AddComponent<BoxCollider>().size = size;
        go.AddComponent<MeshRenderer>();
        if (properties != null)
        {
            TrackObjectProperties top = go.AddComponent<TrackObjectProperties>();
            top.Name = name;
            properties(top);
        }
        prefabs[name] = go;
        return go;
    }

    static GameObject Pickup(string name)
    {
        // Pickups are tagged with their own name, so Battery carries the Battery tag.
        GameObject go = Add(name, name, new Vector3(0.8f, 0.8f, 0.8f), p => p.isPickup = true);
        Animator anim = go.AddComponent<Animator>();
        anim.enabled = false;
        anim.stateBehaviours.Add(ScriptableObject.CreateInstance<DeactivateAnimationOwner>());
        return go;
    }

    static GameObject Explosion(string name)
    {
        // The empty action still adds TrackObjectProperties, only with no flags set.
        GameObject go = Add(name, "Untagged", new Vector3(0.5f, 0.5f, 0.5f), p => { });
        // The clip is the prefab's own name, so each explosion plays a clip named like itself.
        go.AddComponent<AudioSource>().clip = name;
        go.AddComponent<PlayAudioOnEnableHandler>();
        return go;
    }

    static GameObject Trigger(string name, SpecialEventTrigger.EventType type)
    {
        // All three triggers share one tag and size and differ only in eventType.
        GameObject go = Add(name, "SpecialEventTrigger", new Vector3(8f, 2f, 1f), p => p.isSpecialEventTrigger = true);
        go.AddComponent<SpecialEventTrigger>().eventType = type;
        return go;
    }

    /// <summary>
    /// Unlike Add, parts go under a given parent at a local position and are neither entered in the
    /// prefab table nor given TrackObjectProperties, so they exist only inside their prefab.
    /// </summary>
    static GameObject Part(string name, string tag, Transform parent, Vector3 position, Vector3 size)
    {
        GameObject go = Scenes.Make(name, parent);
        go.tag = tag;
        go.transform.localPosition = position;
        go.AddComponent<BoxCollider>().size = size;
        return go;
    }

    static void MakePrefabs()
    {
        // Battery is kept because DropCar below names it as its dropped item, so the pickups must
        // be made first.
        GameObject battery = Pickup("Battery");
        Pickup("Shield");
        Pickup("Boost");

        // Shared by Car and DropCar so both get the same collider.
        Vector3 carSize = new Vector3(1f, 1f, 2f);
        Add("Car", "Vehicle", carSize, p => p.isVehicle = true);
        Add("Van", "Vehicle", new Vector3(1.2f, 1.4f, 2.6f), p => { p.isVehicle = true; p.isVan = true; });
        Add("Truck", "Vehicle", new Vector3(1.2f, 1.6f, 6f), p => { p.isVehicle = true; p.isLong = true; });
        GameObject ambulance = Add("Ambulance", "Vehicle", new Vector3(1.2f, 1.4f, 2.6f), p => { p.isVehicle = true; p.isAmbulance = true; p.movesHorizontally = true; });
        VehicleBehaviour lights = ambulance.AddComponent<VehicleBehaviour>();
        lights.flashingLights.triggerFlashingLights = true;
        lights.flashingLights.duration = 3f;
        lights.sideMovement.applySideMovement = true;
        lights.sideMovement.maxOffset = 0.3f;
        // DropCar is an ordinary car prefab plus a VehicleBehaviour whose item drop hands on the
        // Battery prefab after 1 second, offset 3 units back along z.
        VehicleBehaviour drop = Add("DropCar", "Vehicle", carSize, p => p.isVehicle = true).AddComponent<VehicleBehaviour>();
        drop.itemDrop.dropItem = true;
        drop.itemDrop.item = battery;
        drop.itemDrop.dropTime = 1f;
        drop.itemDrop.dropOffset = new Vector3(0f, 0f, -3f);

        Add("Barrier", "Obstacle", new Vector3(1f, 1f, 0.5f), p => p.isBarrier = true);
        Add("Cone", "MinorObstacle", new Vector3(0.4f, 0.6f, 0.4f), p => p.isBarrier = true);
        GameObject snowman = Add("Snowman", "BreakableObstacle", new Vector3(0.8f, 1.6f, 0.8f), p => p.isBarrier = true);
        // The snowman's explosion prefab is made here by Explosion, which also registers
        // SnowExplosion in the table.
        snowman.AddComponent<ExplosionObject>().explosionPrefab = Explosion("SnowExplosion");

        GameObject rampTruck = Add("RampTruck", "VehicleWithRamp", new Vector3(1.2f, 1.6f, 6f), p => { p.isVehicle = true; p.isLong = true; });
        // The two marker parts sit at the truck's ends: the start below and behind at z -3.5, the
        // end raised by 1 at z 3, each with its own tag.
        Part("ramp_start", "RampStartObject", rampTruck.transform, new Vector3(0f, 0f, -3.5f), new Vector3(1.2f, 1f, 1f));
        Part("ramp_end", "RampEndObject", rampTruck.transform, new Vector3(0f, 1f, 3f), new Vector3(1.2f, 1f, 0.5f));

        GameObject ramp = Add("Ramp", "Untagged", new Vector3(0.1f, 0.1f, 0.1f), p => { });
        GameObject next = null;
        // Pieces are made from the far end back so each can link to the one made just before:
        // piece 3 at local (0, 1.5, 6) has no next ramp, piece 2 links to piece 3, and so on down
        // to piece 0 at the origin, the only piece marked as the start.
        for (int i = 3; i >= 0; i--)
        {
            GameObject piece = Part("ramp_piece_" + i, "RampTrigger", ramp.transform, new Vector3(0f, i * 0.5f, i * 2f), new Vector3(2f, 1f, 2f));
            DriveableRamp driveable = piece.AddComponent<DriveableRamp>();
            driveable.nextRamp = next;
            driveable.isStartRamp = i == 0;
            next = piece;
        }

        Trigger("LimitSpeed", SpecialEventTrigger.EventType.LIMIT_SPEED);
        Trigger("FreeSpeed", SpecialEventTrigger.EventType.FREE_SPEED);
        Trigger("LevelEnd", SpecialEventTrigger.EventType.LEVEL_END);
        Explosion("Explosion");
        Explosion("WatermelonExplosion");
        // KnockEffect is a bare object with no collider or TrackObjectProperties.
        prefabs["KnockEffect"] = Scenes.Make("KnockEffect", holder.transform);
        // KnockAnimation is a three-level tree: the registered root, a knocked_vehicle child with
        // an Animator, and a cube under that.
        GameObject knock = Scenes.Make("KnockAnimation", holder.transform);
        GameObject knocked = Scenes.Make("knocked_vehicle", knock.transform);
        knocked.AddComponent<Animator>();
        Scenes.Make("knocked_vehicle_cube", knocked.transform);
        prefabs["KnockAnimation"] = knock;

        foreach (string road in new[] { "road_city_a", "road_city_b", "road_farm_a", "road_farm_b", "road_city_farm", "road_farm_city", "road_desert", "road_snow" })
        {
            GameObject piece = Scenes.Make(road, holder.transform);
            GameObject plane = Scenes.Make("Plane", piece.transform);
            plane.AddComponent<MeshRenderer>();
            // The test is a prefix match, so road_city_farm also gets length 20, while
            // road_farm_city, road_desert and road_snow get 25.
            plane.transform.localScale = new Vector3(8f, 0.1f, road.StartsWith("road_city") ? 20f : 25f);
            prefabs[road] = piece;
        }

        // Used only by the lane prototype's tracks, which take it as their source object.
        GameObject laneCar = Scenes.Make("LaneCar", holder.transform);
        laneCar.AddComponent<Car>();
        prefabs["LaneCar"] = laneCar;
    }

    // The keys that the traffic files name.
    public static readonly string[,] Links =
    {
        { "CAR", "Car" }, { "$CAR", "Car" }, { "VAN", "Van" }, { "TRUCK", "Truck" }, { "AMBULANCE", "Ambulance" },
        { "DROP", "DropCar" }, { "BARRIER", "Barrier" }, { "CONE", "Cone" }, { "SNOWMAN", "Snowman" },
        { "RAMPTRUCK", "RampTruck" }, { "RAMP", "Ramp" }, { "BATTERY", "Battery" }, { "SHIELD", "Shield" },
        { "BOOST", "Boost" }, { "LIMIT", "LimitSpeed" }, { "FREE", "FreeSpeed" }
    };

    /// <summary>
    /// Splits the name on underscores. City gives one part, so the block is no transition and both
    /// ends are City, while City_Farm gives exactly two parts, a transition from City to Farm. A
    /// name with three parts would count as no transition, with ends taken from its first and last
    /// parts. Each piece name goes through Prefab, so it must be a road made in MakePrefabs.
    /// </summary>
    static EnvironmentSetup.EnvironmentArea Area(string environment, int min, int max, params string[] pieces)
    {
        EnvironmentBlock block = ScriptableObject.CreateInstance<EnvironmentBlock>();
        string[] names = environment.Split('_');
        block.environmentName = environment;
        block.isTransitionBlock = names.Length == 2;
        block.transitionFrom = names[0];
        block.transitionTo = names[names.Length - 1];
        block.objectSet = pieces.Select(Prefab).ToList();
        return new EnvironmentSetup.EnvironmentArea { environmentBlock = block, minRepetitions = min, maxRepetitions = max };
    }

    /// <summary>
    /// Burbs lists City, City_Farm, Farm and Farm_City, and Random sets randomAreaSelection over
    /// the same four blocks with single repetitions for the transitions. Any other name becomes one
    /// area whose only piece is road_ plus the lower-cased name, so Desert uses road_desert and
    /// Snow uses road_snow. A name without such a road throws in Prefab.
    /// </summary>
    public static EnvironmentSetup Environment(string name)
    {
        EnvironmentSetup setup = ScriptableObject.CreateInstance<EnvironmentSetup>();
        switch (name)
        {
        case "Burbs":
            setup.environmentAreas = new List<EnvironmentSetup.EnvironmentArea> { Area("City", 2, 3, "road_city_a", "road_city_b"), Area("City_Farm", 2, 2, "road_city_farm"), Area("Farm", 2, 3, "road_farm_a", "road_farm_b"), Area("Farm_City", 1, 1, "road_farm_city") };
            break;
        case "Random":
            setup.randomAreaSelection = true;
            setup.environmentAreas = new List<EnvironmentSetup.EnvironmentArea> { Area("City", 2, 3, "road_city_a", "road_city_b"), Area("Farm", 2, 3, "road_farm_a", "road_farm_b"), Area("City_Farm", 1, 1, "road_city_farm"), Area("Farm_City", 1, 1, "road_farm_city") };
            break;
        default:
            setup.environmentAreas = new List<EnvironmentSetup.EnvironmentArea> { Area(name, 1, 1, "road_" + name.ToLower()) };
            break;
        }
        return setup;
    }

    public static TextAsset File(string name)
    {
        // Reads Data/<name>.txt under the program's base directory and wraps the whole text; a
        // missing file makes ReadAllText throw.
        return new TextAsset(System.IO.File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", name + ".txt")));
    }

    public static TrafficSetupFromFile TrafficFromFiles(IEnumerable<string> files)
    {
        TrafficSetupFromFile setup = ScriptableObject.CreateInstance<TrafficSetupFromFile>();
        // Each name is read on its own, so a repeated name yields repeated TextAssets, kept in the
        // given order.
        setup.setupFiles = files.Select(File).ToList();
        return setup;
    }

    static TrafficSetupBase.SpawnPoint Point(TrafficSetupBase.SpawnPoint.PresetType preset, string prefab, float distance)
    {
        // A null prefab name leaves the prefab unset, for points whose full settings spawn an
        // object set or a pattern instead.
        return new TrafficSetupBase.SpawnPoint { preset = preset, prefab = prefab == null ? null : Prefab(prefab), distance = distance };
    }

    // Hand-made traffic: presets, an object set, a nested pattern and a repeating timed point.
    public static TrafficSetup HandMadeTraffic()
    {
        // The small pattern is built and validated first because the nested point further down
        // refers to it.
        TrafficSetup pattern = ScriptableObject.CreateInstance<TrafficSetup>();
        pattern.spawnPoints = new List<TrafficSetupBase.SpawnPoint>
        {
            Point(TrafficSetupBase.SpawnPoint.PresetType.TOP_LANE, "Car", 0f),
            Point(TrafficSetupBase.SpawnPoint.PresetType.BOTTOM_LANE, "Van", 10f)
        };
        Engine.Validate(pattern);

        TrafficObjectSet set = ScriptableObject.CreateInstance<TrafficObjectSet>();
        set.objects = new List<GameObject> { Prefab("Car"), Prefab("Van"), Prefab("Truck") };

        TrafficSetup setup = ScriptableObject.CreateInstance<TrafficSetup>();
        // No prefab here: this point spawns from the three-vehicle object set, starting at 120 and
        // repeating every 60 for 8 triggers.
        TrafficSetupBase.SpawnPoint objectSet = Point(TrafficSetupBase.SpawnPoint.PresetType.TOP_LANE, null, 0f);
        objectSet.fullSettings.type = TrafficSetupBase.SpawnPoint.Type.SpawnObjectSet;
        objectSet.fullSettings.objectSet = set;
        objectSet.fullSettings.isRepeating = true;
        objectSet.fullSettings.startDistance = 120f;
        objectSet.fullSettings.repeatDistance = 60f;
        objectSet.fullSettings.numberOfTriggerTimes = 8;
        // A manual point that spawns the pattern above at 200 with its object speeds overridden to
        // 2.
        TrafficSetupBase.SpawnPoint nested = Point(TrafficSetupBase.SpawnPoint.PresetType.MANUAL, null, 0f);
        nested.fullSettings.type = TrafficSetupBase.SpawnPoint.Type.SpawnPattern;
        nested.fullSettings.pattern = pattern;
        nested.fullSettings.startDistance = 200f;
        nested.fullSettings.overrideSpeeds = true;
        nested.fullSettings.objectSpeed = 2f;
        TrafficSetupBase.SpawnPoint timed = Point(TrafficSetupBase.SpawnPoint.PresetType.TOP_EDGE, "Cone", 0f);
        timed.fullSettings.triggerMode = TrafficSetupBase.SpawnPoint.TriggerMode.Time;
        timed.fullSettings.isRepeating = true;
        timed.fullSettings.startTime = 4f;
        timed.fullSettings.repeatTime = 5f;
        timed.fullSettings.numberOfTriggerTimes = 10;
        // The plain points run in rising distance from 60 to 240, followed by the three configured
        // points.
        setup.spawnPoints = new List<TrafficSetupBase.SpawnPoint>
        {
            Point(TrafficSetupBase.SpawnPoint.PresetType.TOP_LANE, "Car", 60f),
            Point(TrafficSetupBase.SpawnPoint.PresetType.MIDDLE_LANE_OBJECT, "Battery", 80f),
            Point(TrafficSetupBase.SpawnPoint.PresetType.BOTTOM_LANE, "Van", 100f),
            Point(TrafficSetupBase.SpawnPoint.PresetType.BETWEEN_TOP_AND_MIDDLE_LANE, "Cone", 150f),
            Point(TrafficSetupBase.SpawnPoint.PresetType.MIDDLE_LANE_OBJECT, "Shield", 180f),
            Point(TrafficSetupBase.SpawnPoint.PresetType.BOTTOM_EDGE, "Barrier", 240f),
            objectSet, nested, timed
        };
        // Validation runs only once every point, including the three configured ones, is in the
        // list.
        Engine.Validate(setup);
        return setup;
    }

    static LevelData Level(string key, string playerName, bool locked, int difficulty, EnvironmentSetup environment, TrafficSetupBase traffic, int length)
    {
        // The level's setup only wraps what it is given; the LevelData carries the menu-facing
        // key, name, lock and difficulty.
        LevelSetup setup = ScriptableObject.CreateInstance<LevelSetup>();
        setup.environmentSetup = environment;
        setup.trafficSetup = traffic;
        setup.length = length;
        return new LevelData { levelKey = key, levelNameForPlayer = playerName, isLevelLocked = locked, difficulty = difficulty, LevelSetup = setup };
    }

    public static List<LevelData> Levels()
    {
        // Burbs_Level reads burbs_1 once and then burbs_2 29 times, 30 files in all; Desert reads
        // desert_1 13 times and Snow reads snow_1 25 times. Only Burbs starts unlocked, and
        // Farm_Level uses the hand-made traffic over the Random environment. Every call rebuilds
        // all four levels from scratch and rereads the files.
        return new List<LevelData>
        {
            Level("Burbs_Level", "Burbs", false, 2, Environment("Burbs"), TrafficFromFiles(new[] { "burbs_1" }.Concat(Enumerable.Repeat("burbs_2", 29))), 1200),
            Level("Farm_Level", "Farm Road", true, 2, Environment("Random"), HandMadeTraffic(), 800),
            Level("Desert_Level", "Rocky Desert", true, 3, Environment("Desert"), TrafficFromFiles(Enumerable.Repeat("desert_1", 13)), 1000),
            Level("SnowyRoad_Level", "Snow Road", true, 3, Environment("Snow"), TrafficFromFiles(Enumerable.Repeat("snow_1", 25)), 1000)
        };
    }
}
