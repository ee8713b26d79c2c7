/*
 * Tests the setup assets that feed a level, in isolation from any running scene: text grids parsed
 * into traffic spawn points, preset spawn points filled in by OnValidate, and the order in which
 * EnvironmentSetup hands out environment pieces. Inputs are built in code with
 * ScriptableObject.CreateInstance and new GameObject through the helpers Prefab, Links, Area and
 * Pieces, and Pieces records each handed-out piece as "name:passed/remaining" so whole sequences
 * can be compared in one assertion.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

public class SetupTests : GameTest
{
    /// <summary>
    /// Builds a bare object whose only component is TrackObjectProperties carrying the given flags.
    /// </summary>
    static GameObject Prefab(string name, bool vehicle, bool ambulance)
    {
        GameObject go = new GameObject(name);
        TrackObjectProperties properties = go.AddComponent<TrackObjectProperties>();
        properties.isVehicle = vehicle;
        properties.isAmbulance = ambulance;
        return go;
    }

    static PrefabLinkDefinitions Links()
    {
        GameObject car = Prefab("Car", true, false), ambulance = Prefab("Ambulance", true, true), battery = Prefab("Battery", false, false);
        GameObject holder = new GameObject("links");
        // The holder is inactive while the component is added and its list filled. Unity defers
        // Awake and OnEnable until activation, so code run then sees the full list.
        holder.SetActive(false);
        PrefabLinkDefinitions links = holder.AddComponent<PrefabLinkDefinitions>();
        // "CAR" and "$CAR" map to the same car prefab. "GHOST" has no entry in this table.
        links.keyPrefabLinks = new List<PrefabLinkDefinitions.PrefabKeyLink>
        {
            new PrefabLinkDefinitions.PrefabKeyLink { key = "CAR", prefab = car },
            new PrefabLinkDefinitions.PrefabKeyLink { key = "$CAR", prefab = car },
            new PrefabLinkDefinitions.PrefabKeyLink { key = "AMB", prefab = ambulance },
            new PrefabLinkDefinitions.PrefabKeyLink { key = "BAT", prefab = battery }
        };
        holder.SetActive(true);
        return links;
    }

    [Fact]
    public void GridCellsBecomeSpawnPointsLaidEndToEnd()
    {
        TrafficSetupFromFile setup = ScriptableObject.CreateInstance<TrafficSetupFromFile>();
        setup.setupFiles = new List<TextAsset>
        {
            new TextAsset("BAT,.,CAR,\r\nCAR,AMB,BAT,\n.,$CAR_s3_o1,\n.,CAR,\nGHOST,\nCAR,.,.,.,\nCAR,\nCAR,"),
            new TextAsset("\n\n\nCAR,$CAR_s0.5_o-0.25,")
        };
        bool optimized;
        List<TrafficSetupBase.SpawnPoint> points;
        // Fractions are read with a decimal point whatever the device's language.
        CultureInfo culture = CultureInfo.CurrentCulture;
        // German culture writes fractions with a comma, so fraction cells such as "s0.5" or
        // "o-0.25" would be misread if the parser used the current culture.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            points = setup.GetSpawnPointDefinitions(Links(), out optimized);
        }
        finally
        {
            // Restored in finally so that a throwing call cannot leave later tests running in
            // German culture.
            CultureInfo.CurrentCulture = culture;
        }
        Assert.True(optimized);
        var cells = points.Select(p => p.fullSettings).Select(s => new { s.startDistance, s.lanePosition, s.objectSpeed, s.rotateObjects, s.speedIsRelative, s.positionOffset }).ToList();

        // The expected arrays list the eleven points in the order the method returns them.
        Assert.Equal(new[] { 51f, 53f, 51f, 52f, 53f, 52f, 52f, 51f, 51f, 55f, 56f }, cells.Select(c => c.startDistance));
        Assert.Equal(new[] { -3.3f, -3.3f, -2.25f, -2.25f, -2.25f, -0.125f, 0f, 2.25f, 3.3f, 0f, -0.25f }, cells.Select(c => c.lanePosition));
        Assert.Equal(new[] { 0f, 0f, 4f, 5f, 0f, 3f, 4f, -2f, 0f, 4f, 0.5f }, cells.Select(c => c.objectSpeed));
        Assert.Equal(new[] { false, false, false, false, false, false, false, true, false, false, false }, cells.Select(c => c.rotateObjects));
        // The fourth point is the only one checked for relative speed and an offset of -50.
        Assert.True(cells[3].speedIsRelative);
        Assert.Equal(-50f, cells[3].positionOffset);
    }

    [Fact]
    public void PresetsAreExpandedByOnValidate()
    {
        GameObject car = new GameObject("Car");
        TrafficSetup setup = ScriptableObject.CreateInstance<TrafficSetup>();
        // This point has a preset and a prefab.
        TrafficSetupBase.SpawnPoint bottom = new TrafficSetupBase.SpawnPoint { preset = TrafficSetupBase.SpawnPoint.PresetType.BOTTOM_LANE, prefab = car, distance = 30f };
        // This preset point has no prefab but sets its type beforehand, to check that expansion
        // keeps the type.
        TrafficSetupBase.SpawnPoint empty = new TrafficSetupBase.SpawnPoint { preset = TrafficSetupBase.SpawnPoint.PresetType.BETWEEN_TOP_AND_MIDDLE_LANE, distance = 40f };
        empty.fullSettings.type = TrafficSetupBase.SpawnPoint.Type.SpawnObjectSet;
        // This point has no preset; it only sets a distance and a lane.
        TrafficSetupBase.SpawnPoint manual = new TrafficSetupBase.SpawnPoint { prefab = car, distance = 50f };
        manual.fullSettings.lanePosition = 1f;
        setup.spawnPoints = new List<TrafficSetupBase.SpawnPoint> { bottom, empty, manual };

        // Runs OnValidate as the editor would, which expands presets into fullSettings.
        Engine.Validate(setup);

        // The preset copies distance and prefab into fullSettings and fills in lane, speed, type
        // and rotation.
        Assert.Equal(30f, bottom.fullSettings.startDistance);
        Assert.Equal(car, bottom.fullSettings.prefab);
        Assert.Equal(TrafficSetupBase.SpawnPoint.Type.SpawnObject, bottom.fullSettings.type);
        Assert.Equal(2.25f, bottom.fullSettings.lanePosition);
        Assert.Equal(-2f, bottom.fullSettings.objectSpeed);
        Assert.True(bottom.fullSettings.rotateObjects);
        Assert.Equal(TrafficSetupBase.SpawnPoint.Type.SpawnObjectSet, empty.fullSettings.type);
        Assert.Equal(-1.125f, empty.fullSettings.lanePosition);
        // Without a preset nothing is copied: startDistance stays 0 despite a distance of 50,
        // prefab stays null, and the hand-set lane of 1 is kept.
        Assert.Equal(0f, manual.fullSettings.startDistance);
        Assert.Null(manual.fullSettings.prefab);
        Assert.Equal(1f, manual.fullSettings.lanePosition);
    }

    static EnvironmentSetup.EnvironmentArea Area(string name, bool transition, int min, int max)
    {
        EnvironmentBlock block = ScriptableObject.CreateInstance<EnvironmentBlock>();
        block.environmentName = name;
        block.isTransitionBlock = transition;
        // A plain name such as "Forest" gives the same name as both source and target.
        // "Forest_City" gives "Forest" to "City".
        block.transitionFrom = name.Split('_')[0];
        block.transitionTo = name.Split('_').Last();
        // One piece per block, named after it, which Pieces checks on each call.
        block.objectSet = new List<GameObject> { new GameObject(name + "_piece") };
        return new EnvironmentSetup.EnvironmentArea { environmentBlock = block, minRepetitions = min, maxRepetitions = max };
    }

    static List<string> Pieces(EnvironmentSetup setup, int count)
    {
        // Prepare is called before every run, so each call starts from the first area.
        setup.Prepare();
        List<string> names = new List<string>();
        for (int i = 0; i < count; i++)
        {
            string name;
            int passed, remaining;
            bool transition;
            GameObject piece = setup.GetNextEnvironmentPiece(out name, out passed, out remaining, out transition);
            Assert.Equal(name + "_piece", piece.name);
            // The transition flag must match exactly the names that contain '_'.
            Assert.Equal(transition, name.Contains("_"));
            names.Add(name + ":" + passed + "/" + remaining);
        }
        return names;
    }

    [Fact]
    public void SequentialAreasRepeatInOrderAndTransitionsPlayOnce()
    {
        EnvironmentSetup setup = ScriptableObject.CreateInstance<EnvironmentSetup>();
        setup.environmentAreas = new List<EnvironmentSetup.EnvironmentArea> { Area("Forest", false, 2, 2), Area("Forest_City", true, 3, 3), Area("City", false, 1, 1) };
        // Forest repeats twice (1/1, then 2/0). The transition plays once although its repetitions
        // are 3. City plays once, then the list wraps to Forest.
        Assert.Equal(new[] { "Forest:1/1", "Forest:2/0", "Forest_City:1/0", "City:1/0", "Forest:1/1" }, Pieces(setup, 5));

        // An area that may repeat zero times gives one piece and moves on.
        setup.environmentAreas = new List<EnvironmentSetup.EnvironmentArea> { Area("Forest", false, 0, 0), Area("City", false, 1, 1) };
        // With repetitions of 0, remaining comes out as -1.
        Assert.Equal(new[] { "Forest:1/-1", "City:1/0", "Forest:1/-1" }, Pieces(setup, 3));
    }

    [Fact]
    public void RandomAreasPassThroughATransitionWhenTheEnvironmentChanges()
    {
        EnvironmentSetup setup = ScriptableObject.CreateInstance<EnvironmentSetup>();
        setup.randomAreaSelection = true;
        setup.environmentAreas = new List<EnvironmentSetup.EnvironmentArea> { Area("Forest", false, 1, 2), Area("City", false, 1, 2), Area("Forest_City", true, 1, 1), Area("City_Forest", true, 1, 1) };
        // 200 pieces, drawn with the random state seeded in the base constructor, so the sequence
        // repeats from run to run.
        List<string> environments = Pieces(setup, 200).Select(p => p.Split(':')[0]).ToList();

        Assert.Contains("Forest_City", environments);
        Assert.Contains("City_Forest", environments);
        for (int i = 1; i < environments.Count; i++)
        {
            string previous = environments[i - 1], current = environments[i];
            if (previous.Contains("_"))
            {
                // After a transition comes the environment it leads to.
                Assert.Equal(previous.Split('_')[1], current);
            }
            else if (!current.Contains("_"))
            {
                // Between two plain areas the environment never changes, so a change must go
                // through a transition.
                Assert.Equal(previous, current);
            }
            else
            {
                // A transition is only entered from the environment it starts at.
                Assert.StartsWith(previous + "_", current);
            }
        }
    }
}
