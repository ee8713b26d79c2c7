/*
 * Plays the game end to end by feeding Program.Run a script of text commands (click, wait, hold,
 * release, jump, touch) and checking the text it prints, cut into one screen per command. Saved
 * progress carries across the Play calls within one test, and several tests depend on that: an
 * earlier Play sets up menus, the tutorial flag or scores that a later Play then reads. After a
 * Play returns, its scene stays loaded, so Wait, Program.Find and Engine.Objects can keep driving
 * frames and inspect objects directly. Nearly every check matches a literal substring of the
 * printed screen, so any change to how the host prints names or numbers breaks these tests.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// What the game does, each run through the host's scenes and commands as a player would.
public class PlayTests : GameTest
{
    /// <summary>
    /// On a fresh data path this goes from the main menu through both tutorial scenes into the
    /// level, so the first command after it yields screens[4].
    /// </summary>
    const string FirstLevel = "click play\nclick continue\nclick continue\n";

    // What the screen showed after the start (0) and after each command (1, 2, ...).
    static string[] Screens(string output)
    {
        // Example: "A\n> B\n> C" gives { "A", "B", "C" }.
        return output.Split(new[] { "\n> " }, StringSplitOptions.None);
    }

    static int Number(string screen, string label)
    {
        // The label is escaped so that characters such as ':' match literally, and only the first
        // match is parsed. "distance_text: 412" gives 412, and "23.5" gives 23. If the label is
        // missing, the group is empty and int.Parse throws, which fails the test.
        return int.Parse(Regex.Match(screen, Regex.Escape(label) + " (-?\\d+)").Groups[1].Value);
    }

    // Runs SECONDS more of frames in the scene that Play left, then shows the screen as a wait does.
    static string Wait(float seconds)
    {
        // Rounded rather than truncated so that a float quotient such as 11.9999 still counts as
        // 12 frames.
        Program.Frames((int)Math.Round(seconds / Engine.FrameTime));
        StringWriter screen = new StringWriter();
        Program.Show(screen);
        return screen.ToString();
    }

    [Fact]
    public void StartShowsTheMainMenuWithTheDefaultLevel()
    {
        // With no commands, the output holds only the start screen.
        string screen = Play("");
        Assert.Contains("main_menu/music [off]", screen);
        Assert.Contains("main_menu/sound [off]", screen);
        Assert.Contains("main_menu/play (button)", screen);
        Assert.DoesNotContain("restart_menu", screen);
        // GameManager.instance stays set after Play returns, so it can be read here.
        Assert.Equal("Burbs_Level", GameManager.instance.GetActiveLevelKey());
    }

    [Fact]
    public void MutedSettingsAreKeptAndSilenceTheRun()
    {
        // This Play only flips both settings from the [off] shown at start. The next Play in the
        // same test has to find them from saved data.
        Play("click music\nclick sound");
        string[] screens = Screens(Play(FirstLevel + "wait 3\njump\nwait 3"));
        Assert.Contains("main_menu/music [on]", screens[0]);
        Assert.Contains("main_menu/sound [on]", screens[0]);
        Assert.Contains("run: jumps 1", screens[5]);
        Assert.DoesNotContain("[sound]", string.Concat(screens));

        // Clicking both again flips them back. The tutorial was already seen in the previous Play,
        // so play goes straight into the level and the jump sound is printed again.
        Assert.Contains("[sound] normal_jump", Play("click music\nclick sound\n" + "click play\nwait 3\njump"));
    }

    [Fact]
    public void RouteMenuShowsChallengesAndLevelSlots()
    {
        // Screens: 1 is the route menu, 2 is back at the main menu, 3 is info, and 4 is the main
        // menu again.
        string[] screens = Screens(Play("click route\nclick close\nclick info\nclick close"));
        Assert.Contains("Chl_single_2star_1000m/gift_box", screens[1]);
        Assert.DoesNotContain("/medal", screens[1]);
        Assert.Contains("route_list/Panel/Burbs_Level (button)", screens[1]);
        // Line endings are normalised so the "\n" can match; it proves that nothing follows the
        // icon's name on that line.
        Assert.Contains("route_list/Panel/Burbs_Level/env_icon\n", screens[1].Replace("\r", ""));
        // Farm is locked on fresh data. Finishing Burbs unlocks it, as the level-complete test
        // shows.
        Assert.Contains("route_list/Panel/Farm_Level (button, not interactable)", screens[1]);
        Assert.Contains("route_list/Panel/Farm_Level/locked_icon", screens[1]);
        Assert.DoesNotContain("spare_slot", screens[1]);
        Assert.Contains("main_menu/play (button)", screens[2]);
        Assert.Contains("info/close (button)", screens[3]);
        Assert.DoesNotContain("main_menu", screens[3]);
        Assert.Contains("main_menu/play (button)", screens[4]);
    }

    [Fact]
    public void TheTutorialIsShownOnlyTheFirstTime()
    {
        string first = Play(FirstLevel);
        Assert.Contains("[scene] tutorial", first);
        Assert.Contains("[scene] Tutorial_02", first);
        Assert.Contains("[scene] Scene_prototype", first);

        // The first Play saved that the tutorial was seen, so choosing the level from the route
        // menu goes straight to it.
        string second = Play("click route\nclick Burbs_Level");
        Assert.DoesNotContain("tutorial", second);
        Assert.Contains("[scene] Scene_prototype", second);
        Assert.Contains("ahead: Car lane -2.25 at 55.1; Battery lane 0.00 at 58.0", second);
    }

    [Fact]
    public void DrivingMovesTheRoadTrafficAndHud()
    {
        // Screens: 4 is wait 3, 5 to 7 are the lane change, 8 is the jump, and 9 comes after the
        // 20-second wait.
        string[] screens = Screens(Play(FirstLevel + "wait 3\nhold up\nwait 0.2\nrelease up\njump\nwait 20"));
        Assert.Contains("battery_icon_02", screens[7]);
        Assert.DoesNotContain("battery_icon_02", screens[8]);
        Assert.Contains("run: jumps 1", screens[8]);
        Assert.Contains("player: lane -0.", screens[7]);
        Assert.True(Number(screens[9], "distance_text:") > 400);
        // 3 + 0.2 + 20 seconds of waiting after reaching the level gives a clock that reads
        // 23.something.
        Assert.Contains("time_text: 23.", screens[9]);

        // Road pieces outside the "prefabs" root. Staying under 20 after more than 23 seconds
        // shows that passed pieces do not pile up.
        var pieces = Engine.Objects.Where(g => g.name.StartsWith("road_") && g.transform.root.name != "prefabs").ToList();
        Assert.True(pieces.Count < 20);
        var road = pieces.Where(g => g.activeSelf).Select(g => g.transform.Find("Plane").GetComponent<Renderer>().bounds).OrderBy(b => b.center.z).ToList();
        for (int i = 1; i < road.Count; i++)
        {
            // Each active piece must start where the previous one ends, compared to one decimal
            // place.
            Assert.Equal(road[i - 1].max.z, road[i].min.z, 1);
        }

        // An object without TrackObjectProperties is moved along and removed like the others.
        GameObject bare = new GameObject("bare");
        Program.Find<TrackControlSystem>().RegisterTrackObject(bare, 0f);
        Wait(5);
        Assert.Equal("Scene_prototype", Engine.ActiveScene);
        // Unity's overloaded == makes a destroyed object compare equal to null. The scene check
        // above shows the missing component did not end the run.
        Assert.True(bare == null);
    }

    [Fact]
    public void PickupsShieldsAndBoostsThenCrashes()
    {
        // Screens: 4 is after wait 6, 5 to 7 are the lane change, then the waits of 1, 1, 4 and 4
        // seconds give screens 8 to 11.
        string[] screens = Screens(Play(FirstLevel + "wait 6\nhold up\nwait 0.6\nrelease up\nwait 1\nwait 1\nwait 4\nwait 4"));
        Assert.Contains("run: jumps 0 batteries 1 shields 1", screens[4]);
        Assert.Contains("car_body/animated_shield_icon/Shield_pop/shield_timer_canvas/shield_timer_text: 10", screens[4]);
        Assert.Contains("Battery lane -2.25", screens[4]);
        Assert.Contains("flashing_lights_screen", screens[4]);
        Assert.Contains("shields used 1 boosts 0 knocks 1 knocked vehicles 1", screens[6]);
        Assert.Contains("[sound] Explosion", screens[6]);
        Assert.Contains("watermelon yes dead no", screens[6]);
        Assert.Contains("watermelon yes dead no", screens[8]);
        Assert.Contains("[sound] WatermelonExplosion", screens[10]);
        Assert.Contains("watermelon yes dead yes", screens[10]);
        Assert.Contains("[scene] Menu", screens[11]);

        // No tutorial this time, so screens[4] comes after wait 0.6 and screens[6] after the final
        // wait 1.
        screens = Screens(Play("click play\nwait 6.6\nhold up\nwait 0.6\nrelease up\nwait 1"));
        Assert.Contains("speed 30.0", screens[4]);
        Assert.Contains("boost on watermelon no dead no music muted", screens[4]);
        Assert.True(Number(screens[6], "knocked vehicles") > 0);
        Assert.Contains("shields used 0", screens[6]);

        // Called directly on the live player, after the Play has ended, to end the boost. The next
        // screen must show normal music again.
        Program.Find<PlayerBehaviour>().LimitSpeed();
        Assert.Contains("boost off watermelon no dead no music on", Wait(3.6f));
    }

    [Fact]
    public void RampsSpeedTriggersSnowmenAndCones()
    {
        // Written before Play as saved settings, so play skips the tutorial and starts the desert
        // level.
        DataManager.UpdatePlayerSettingBool("tutorialShown", true);
        DataManager.UpdatePlayerSettingString("activeLevelKey", "Desert_Level");
        // Screens: 2 is wait 5.2, 3 is the jump, then the waits of 3.5, 1 and 4.5 seconds give
        // screens 4 to 6.
        string[] screens = Screens(Play("click play\nwait 5.2\njump\nwait 3.5\nwait 1\nwait 4.5"));
        Assert.Contains("height 1.17", screens[2]);
        Assert.Contains("[sound] ramp_big_jump", screens[3]);
        Assert.Contains("big ramp jumps 1", screens[3]);
        Assert.Contains("speed 14.9", screens[4]);
        Assert.Contains("speed 18.5", screens[5]);
        Assert.Contains("[sound] ramp_drive_over", screens[6]);
        Assert.Contains("ramp jumps 1", screens[6]);
        Assert.Contains("watermelon no", screens[6]);

        DataManager.UpdatePlayerSettingString("activeLevelKey", "SnowyRoad_Level");
        // The camera shakes on screen 2, is still on screen 3 and shakes again on screen 4.
        screens = Screens(Play("click play\nwait 5.5\nwait 0.5\nwait 0.5"));
        Assert.Contains("[sound] SnowExplosion", screens[2]);
        Assert.Contains("snowmen 1", screens[2]);
        Assert.Contains("camera shaking", screens[2]);
        Assert.Contains("camera still", screens[3]);
        Assert.Contains("camera shaking", screens[4]);
        Assert.Contains("watermelon no", screens[4]);

        // A camera away from the origin shakes around its own place and comes back to it.
        Play("click play\nwait 2");
        CameraShakeEffect shake = Program.Find<CameraShakeEffect>();
        Vector3 place = new Vector3(0f, 5f, -10f);
        // The camera is moved after the level has started, so the shake must return to this place
        // and not to where the scene put the camera.
        shake.transform.position = place;
        shake.StartShake(0.75f, 0.25f, false);
        Wait(0.1f);
        // Shortly after the shake starts, the camera is off its place by a nonzero amount no
        // larger than 0.25. One second later it must be back exactly.
        Assert.InRange((shake.transform.position - place).magnitude, 0.001f, 0.25f);
        Wait(1);
        Assert.Equal(place, shake.transform.position);
    }

    [Fact]
    public void ACompletedLevelLeadsThroughChallengesAndPrizesToTheReplayMenu()
    {
        // Screens: 4 is the 70-second drive, 5 to 8 are the four continues, 9 is the first replay,
        // 13 is the second replay, and 16 is its final wait.
        string[] screens = Screens(Play(FirstLevel + "wait 70\nclick continue\nclick continue\nclick continue\nclick continue\nclick replay\nwait 3\nhold up\nwait 10\nclick replay\nwait 3\nhold up\nwait 10"));
        Assert.Contains("[scene] Level_complete", screens[4]);
        Assert.Contains("description: Travel 500m in a single run on a ** level!", screens[5]);
        Assert.Contains("description: Travel 1km in a single run on a ** level!", screens[6]);
        Assert.Contains("description: Farm Road unlocked!", screens[7]);
        Assert.Contains("text_distance: 1198m", screens[8]);
        Assert.Contains("route_name: Burbs", screens[8]);
        Assert.Contains("[scene] Scene_prototype", screens[9]);
        // Take(15) covers screens 0 to 14, so no ad may appear before the second replay's drive.
        // The video ad must show during its last wait.
        Assert.DoesNotContain("[ad]", string.Concat(screens.Take(15)));
        Assert.Contains("[ad] video", screens[16]);
        Assert.Contains("Ad finished", screens[16]);

        // Once past the end flag, a vehicle that reaches the player does it no harm.
        Play("click play\nwait 40");
        PlayerBehaviour player = Program.Find<PlayerBehaviour>();
        // Runs at most 3600 frames, until a root LevelEnd object lies behind the player. The cap
        // stops the loop if the flag never passes; the assertion still runs afterwards.
        for (int i = 0; i < 3600 && !Engine.Objects.Any(g => g.name.StartsWith("LevelEnd") && g.transform.parent == null && g.transform.position.z < player.transform.position.z); i++)
        {
            Engine.Frame();
        }
        // The car is placed right on the player to force contact.
        UnityEngine.Object.Instantiate(Assets.Prefab("Car"), player.transform.position, Quaternion.identity);
        Assert.Contains("watermelon no dead no", Wait(0.2f));
    }

    [Fact]
    public void ProgressIsKeptBetweenStartsAndClearedOnRequest()
    {
        // Screens: 4 is wait 28, 5 is hold up, 6 is wait 10, and 7 is the continue that leaves the
        // results screen. Number reads the first distance printed.
        string first = Play(FirstLevel + "wait 28\nhold up\nwait 10\nclick continue");
        int distance = Number(first, "text_distance:");
        Assert.True(distance > 500);

        string[] screens = Screens(Play("click route\nclick close\nclick play\nwait 3\nhold up\nwait 10"));
        Assert.Contains("Chl_single_2star_500m/medal", screens[1]);
        // The total adds both runs' distances. The record staying at the first distance requires
        // this shorter second run not to beat it.
        Assert.Contains("total_score: " + (distance + Number(screens[6], "text_distance:")) + "m", screens[6]);
        Assert.Contains("record_score: " + distance + "m", screens[6]);

        // "--clear" wipes saved progress before the run, so medals are gone and the tutorial plays
        // again after clicking play.
        screens = Screens(Play("click route\nclick close\nclick play", "--clear"));
        Assert.DoesNotContain("/medal", screens[1]);
        Assert.Contains("[scene] tutorial", screens[3]);
    }

    [Fact]
    public void TheLevelSceneOpenedDirectlyRunsEndlessRandomSegments()
    {
        // Opening the level scene directly skips the menu, so no GameManager exists and no end
        // flag is shown. After 60 seconds, more than 600 distance has passed without going back to
        // the menu.
        string[] screens = Screens(Play("wait 60", "Scene_prototype"));
        Assert.True(GameManager.instance == null);
        Assert.DoesNotContain("end_flag_image", screens[0]);
        Assert.True(Number(screens[1], "distance_text:") > 600);
        Assert.DoesNotContain("[scene] Menu", screens[1]);
        Assert.Contains("ahead: ", screens[1]);
        Assert.True(Engine.Objects.Count(g => g.GetComponent<TrackObjectProperties>() != null && g.activeInHierarchy && g.transform.parent == null) > 3);
    }

    [Fact]
    public void TheLanePrototypeSpawnsCarsAndTakesGestures()
    {
        // Screens: 3 and 4 are the swipe, 11 and 14 follow the taps, and 15 to 20 are the
        // two-finger touches at opposite corners.
        string[] screens = Screens(Play("wait 2.1\nwait 6\ntouch 600,400,Began\ntouch 600,200,Ended,0,-200\nwait 0.1\ntouch 600,300,Began\ntouch 600,300,Ended\nwait 1\n"
            + "touch 600,300,Began\ntouch 600,300,Ended\nwait 0.1\ntouch 600,300,Began\ntouch 600,300,Ended\nwait 0.3\n"
            + "touch 100,650,Began 1200,100,Began\ntouch 100,650,Stationary 1200,100,Stationary\ntouch 100,650,Ended 1200,100,Ended\n"
            + "touch 100,650,Began 1200,100,Began\ntouch 100,650,Ended 1200,100,Ended\ntouch 100,650,Began 1200,100,Began", "Lane_prototype"));
        // The trailing "\n" after "x " proves lane_0 has no cars at the start.
        Assert.Contains("lane_0: cars at x \n", screens[0].Replace("\r", ""));
        Assert.Contains("lane_2: cars at x -9.6", screens[1]);
        // Three cars spaced 8 apart: 6.4, -1.6 and -9.6.
        Assert.Contains("lane_0: cars at x 6.4, -1.6, -9.6\n", screens[2].Replace("\r", ""));
        Assert.Contains("player: z -1.50", screens[3]);
        Assert.Contains("player: z 0.00 height 0.00 scheme lane", screens[4]);
        Assert.Contains("height 0.00", screens[11]);
        Assert.DoesNotContain("height 0.00", screens[14]);
        // Each new two-finger Began (screens 15, 18 and 20) moves to the next scheme. Stationary
        // and Ended touches leave the scheme as it is, as screen 17 shows.
        Assert.Contains("scheme free move", screens[15]);
        Assert.Contains("scheme free move", screens[17]);
        Assert.Contains("scheme jetpack", screens[18]);
        Assert.Contains("scheme lane", screens[20]);
    }

    [Fact]
    public void ExitEndsThePlayer()
    {
        // Exit quits the player, so the following click play is never handled and no tutorial
        // appears.
        string output = Play("click exit\nclick play");
        Assert.EndsWith("[quit]", output.Trim());
        Assert.DoesNotContain("tutorial", output);
    }
}
