/*
 * Does the Unity player's part for the game: opens a scene, runs frames of the engine stand-in and
 * turns typed commands, one a line, into what a player does. Each command is answered with what
 * the screen shows.
 *
 *   Play [SCENE] [--clear]    SCENE is Menu by default; --clear sets GameManager.clearStoredDataAtStartup
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Drives the game from text. Run registers the scenes, loads the start scene, advances one frame
/// and prints the screen, then reads commands until input ends, quit is typed or the engine reports
/// a quit request. Command turns each line's words into clicks, drive-button flags, touches or
/// waits, and for most of them advances one frame. Show prints the active UI tree and, when
/// present, a summary of the racing player or of the lane prototype. Both lean on Find, so the
/// order of Engine.Objects decides which object they see.
/// </summary>
public static class Program
{
    /// <summary>
    /// Always returns 0; the outcome shows only in the printed text.
    /// </summary>
    public static int Main(string[] args)
    {
        Run(args, Console.In, Console.Out);
        return 0;
    }

    public static void Run(string[] args, TextReader input, TextWriter output)
    {
        // The log and reset come first, and the static clear flag must be set before LoadScene
        // because the Menu scene copies it into its GameManager.
        Engine.Log = output;
        Engine.Reset();
        Scenes.clearStoredDataAtStartup = args.Contains("--clear");
        Scenes.Register();
        // The first argument not starting with -- names the scene; with none, Menu loads.
        SceneManager.LoadScene(args.FirstOrDefault(a => !a.StartsWith("--")) ?? "Menu");
        Frames(1);
        Show(output);

        string line;
        while (!Engine.QuitRequested && (line = input.ReadLine()) != null)
        {
            // Runs of spaces collapse, and an empty or blank line is skipped with no echo and no
            // screen.
            string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                continue;
            }
            output.WriteLine("> " + line.Trim());
            if (words[0] == "quit")
            {
                break;
            }
            if (!Command(words, output))
            {
                // An unknown line gets a message but no screen dump.
                output.WriteLine("unknown command: " + line.Trim());
                continue;
            }
            // No screen is printed once the engine has requested a quit during the command.
            if (!Engine.QuitRequested)
            {
                Show(output);
            }
        }
        // Typing quit leaves the loop without setting Engine.QuitRequested, so it ends with [end];
        // [quit] appears only when the engine itself asked to stop.
        output.WriteLine(Engine.QuitRequested ? "[quit]" : "[end]");
    }

    public static void Frames(int count)
    {
        // Stops as soon as a quit is requested, so no frame runs after the request.
        for (int i = 0; i < count && !Engine.QuitRequested; i++)
        {
            Engine.Frame();
        }
    }

    /// <summary>
    /// Returns false only for an unknown first word, or for hold or release with a direction other
    /// than up or down; the caller reports those as unknown. Cases that break fall through to one
    /// frame, so even a click that finds nothing advances time. Wait, show and the no-controller
    /// answer return before that frame.
    /// </summary>
    static bool Command(string[] words, TextWriter output)
    {
        // Rejoining with single spaces lets click match a name that contains a space.
        string argument = string.Join(" ", words.Skip(1));
        PlayerController controller = Find<PlayerController>();
        switch (words[0])
        {
        case "click":
            // Needs an exact name, an object active in the hierarchy and a Button or Toggle; among
            // several matches the first in Engine.Objects wins.
            GameObject target = Engine.Objects.FirstOrDefault(g => g.name == argument && g.activeInHierarchy && (g.GetComponent<Button>() != null || g.GetComponent<Toggle>() != null));
            if (target == null)
            {
                output.WriteLine("no active button or toggle named " + argument);
            }
            else if (target.GetComponent<Toggle>() != null)
            {
                target.GetComponent<Toggle>().isOn = !target.GetComponent<Toggle>().isOn;
            }
            else if (target.GetComponent<Button>().interactable)
            {
                target.GetComponent<Button>().onClick.Invoke();
            }
            else
            {
                output.WriteLine(argument + " is not interactable");
            }
            break;
        case "hold":
        case "release":
        case "jump":
            if (controller == null)
            {
                output.WriteLine("no drive buttons in this scene");
                return true;
            }
            bool hold = words[0] == "hold";
            // Jump ignores any argument.
            if (words[0] == "jump")
            {
                controller.TryExecuteJump();
            }
            else if (argument == "up")
            {
                if (hold) controller.SetButtonUpPressedFlag(); else controller.ClearButtonUpPressedFlag();
            }
            else if (argument == "down")
            {
                if (hold) controller.SetButtonDownPressedFlag(); else controller.ClearButtonDownPressedFlag();
            }
            else
            {
                return false;
            }
            break;
        case "touch":
            // Each remaining word is one touch, so touch with no words sets an empty array; the
            // touches are set before the frame below runs.
            Engine.NextTouches = words.Skip(1).Select(ParseTouch).ToArray();
            break;
        case "wait":
            // Seconds are parsed with the invariant culture, divided by the frame time and rounded
            // with Math.Round's default to-even rule, so a wait under half a frame runs no frames
            // and exact halves go to the even count. Wait adds no extra frame.
            Frames((int)Math.Round(float.Parse(argument, CultureInfo.InvariantCulture) / Engine.FrameTime));
            return true;
        case "show":
            return true;
        default:
            return false;
        }
        Frames(1);
        return true;
    }

    // X,Y,PHASE[,DX,DY]
    static Touch ParseTouch(string text)
    {
        // For 100,200,moved,5,0 this gives position (100, 200), phase Moved because the name match
        // ignores case, and delta (5, 0); a missing DX or DY counts as 0, but the phase part is
        // required.
        string[] parts = text.Split(',');
        Func<int, float> number = i => parts.Length > i ? float.Parse(parts[i], CultureInfo.InvariantCulture) : 0f;
        return new Touch
        {
            position = new Vector2(number(0), number(1)),
            phase = (TouchPhase)Enum.Parse(typeof(TouchPhase), parts[2], true),
            deltaPosition = new Vector2(number(3), number(4))
        };
    }

    public static T Find<T>() where T : Component
    {
        // Asks each object for a T and keeps the first whose object is active in the hierarchy, so
        // anything under an inactive parent is never found.
        return Engine.Objects.Select(g => g.GetComponent<T>()).FirstOrDefault(c => c != null && c.gameObject.activeInHierarchy);
    }

    /// <summary>
    /// Prints the scene name, then every visible widget under each active root, then the player
    /// summaries, which appear only in scenes holding those components.
    /// </summary>
    public static void Show(TextWriter output)
    {
        output.WriteLine("== " + Engine.ActiveScene + " ==");
        // Roots are copied to a list first. Canvases, which carry a RectTransform, add no prefix,
        // so menu paths read main_menu/play, while a plain root such as car_body prefixes its
        // name, giving
        // car_body/animated_shield_icon/Shield_pop/shield_timer_canvas/shield_timer_text.
        foreach (GameObject root in Engine.Objects.Where(g => g.transform.parent == null && g.activeSelf).ToList())
        {
            for (int i = 0; i < root.transform.childCount; i++)
            {
                ShowUi(root.transform.GetChild(i), root.transform is RectTransform ? string.Empty : root.name + "/", output);
            }
        }

        PlayerBehaviour player = Find<PlayerBehaviour>();
        if (player != null)
        {
            Vector3 position = player.transform.position;
            // Assumes a SoundSet on the player object, which the Level scene adds.
            AudioSource music = player.GetComponent<SoundSet>().backroundMusicAudioSource;
            // Camera reads shaking whenever the camera's root is away from the origin, which holds
            // because the Level scene builds the rig at the origin.
            output.WriteLine(string.Format(CultureInfo.InvariantCulture, "player: lane {0:F2} height {1:F2} speed {2:F1} shield {3} boost {4} watermelon {5} dead {6} music {7} camera {8}",
                position.x, position.y, player.GetCurrentSpeed(), player.IsShieldActive() ? player.GetRemainingShieldTime().ToString("F1", CultureInfo.InvariantCulture) + "s" : "off",
                player.IsBoostActive() ? "on" : "off", player.IsPlayerWatermelon() ? "yes" : "no", player.IsPlayerDead() ? "yes" : "no",
                !music.isPlaying ? "off" : music.mute ? "muted" : "on", Find<Camera>().transform.root.position.magnitude > 0f ? "shaking" : "still"));
            PlayerData.PlayerStatistics s = player.GetPlayerStatistics();
            output.WriteLine("run: jumps {0} batteries {1} shields {2} shields used {3} boosts {4} knocks {5} knocked vehicles {6} destroyed {7} snowmen {8} ramp jumps {9} big ramp jumps {10}",
                s.numberOfJumps, s.numberOfBatteriesPicked, s.numberOfShieldsPickedUp, s.numberOfShieldsUsed, s.numberOfBoostsPickedUp, s.numberOfKnocks,
                s.numberOfKnockedVehicles, s.numberOfDestroyedObjects, s.numberOfDestroyedSnowman, s.numberOfRampJumps, s.numberOfBigRampJumps);
            TouchDeviceDebugSystem debug = Find<TouchDeviceDebugSystem>();
            if (debug != null && debug.showFPS)
            {
                output.WriteLine("fps: " + debug.GetFPS().ToString("F0", CultureInfo.InvariantCulture));
            }
            // Only root objects that are active, carry TrackObjectProperties and are not behind
            // the player qualify; the nearest eight are listed with x as lane and z relative to
            // the player. Prefabs under the inactive holder fail both the root and the active
            // test.
            var ahead = Engine.Objects.Where(g => g.transform.parent == null && g.activeInHierarchy && g.GetComponent<TrackObjectProperties>() != null && g.transform.position.z >= position.z)
                .OrderBy(g => g.transform.position.z).Take(8)
                .Select(g => string.Format(CultureInfo.InvariantCulture, "{0} lane {1:F2} at {2:F1}", g.GetComponent<TrackObjectProperties>().Name, g.transform.position.x, g.transform.position.z - position.z));
            output.WriteLine("ahead: " + string.Join("; ", ahead));
        }

        // Found without an activity check, unlike Find, so the lane summary appears even if the
        // lane player is inactive.
        PlayerLaneUpDown lanePlayer = Engine.Objects.Select(g => g.GetComponent<PlayerLaneUpDown>()).FirstOrDefault(c => c != null);
        if (lanePlayer != null)
        {
            Vector3 position = lanePlayer.transform.position;
            // Falls back from the lane scheme to free move and then to jetpack by each component's
            // enabled flag.
            string scheme = lanePlayer.enabled ? "lane" : lanePlayer.GetComponent<PlayerFreeMove>().enabled ? "free move" : "jetpack";
            output.WriteLine(string.Format(CultureInfo.InvariantCulture, "player: z {0:F2} height {1:F2} scheme {2}", position.z, position.y, scheme));
            foreach (Track lane in Engine.Objects.Select(g => g.GetComponent<Track>()).Where(t => t != null).ToList())
            {
                // A car counts for a lane when its z is within 0.01 of the lane's z, and only its
                // x is printed.
                var cars = Engine.Objects.Where(g => g.GetComponent<Car>() != null && g.activeInHierarchy && Math.Abs(g.transform.position.z - lane.transform.position.z) < 0.01f)
                    .Select(g => g.transform.position.x.ToString("F1", CultureInfo.InvariantCulture));
                output.WriteLine(lane.name + ": cars at x " + string.Join(", ", cars));
            }
        }
    }

    // Active widgets: texts, toggles, buttons, and UI leaves with none, such as icons.
    static void ShowUi(Transform t, string path, TextWriter output)
    {
        // An inactive object hides its whole subtree, not just itself.
        if (!t.gameObject.activeSelf)
        {
            return;
        }
        path += t.name;
        Text text = t.GetComponent<Text>();
        Toggle toggle = t.GetComponent<Toggle>();
        Button button = t.GetComponent<Button>();
        // One line at most per object, with Text taking precedence over Toggle and Toggle over
        // Button; an object with none prints only as a RectTransform leaf, such as an icon.
        if (text != null)
        {
            output.WriteLine("  " + path + ": " + text.text);
        }
        else if (toggle != null)
        {
            output.WriteLine("  " + path + " [" + (toggle.isOn ? "on" : "off") + "]");
        }
        else if (button != null)
        {
            output.WriteLine("  " + path + " (button" + (button.interactable ? "" : ", not interactable") + ")");
        }
        else if (t.childCount == 0 && t is RectTransform)
        {
            output.WriteLine("  " + path);
        }
        // Children are walked whatever was printed, so a label under a button still gets its own
        // line.
        for (int i = 0; i < t.childCount; i++)
        {
            ShowUi(t.GetChild(i), path + "/", output);
        }
    }
}
