/*
 * Parses flag and value pairs, starts a Player on the chosen scene, then hands each line of
 * standard input to Player.Command until it returns false. Player fakes touch and keyboard input
 * by setting the static Input and GUI fields inside a frame callback. Frame then clears the
 * one-frame flags, so a press or release lasts exactly one frame while held state carries on.
 * Timing assumes 60 frames a second, and prefs are written only by the pause and quit commands.
 */
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

/// <summary>
/// The Unity player's part: builds the named scene, runs one frame, then plays the typed commands
/// from standard input, one a line. The end of input is quit.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        string scene = "Gallery";
        string prefs = "player.prefs";
        // Arguments are read in pairs, so a trailing flag with no value, such as a lone --scene,
        // is skipped without a message.
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            switch (args[i])
            {
                case "--scene": scene = args[i + 1]; break;
                case "--prefs": prefs = args[i + 1]; break;
                case "--screen":
                    // A value such as 800x600 splits into width 800 and height 600; one without an
                    // 'x' or with non-digits throws instead of printing the usage line.
                    string[] size = args[i + 1].Split('x');
                    Screen.width = int.Parse(size[0]);
                    Screen.height = int.Parse(size[1]);
                    break;
                default:
                    // Any other flag stops before a scene is built and exits with code 2.
                    Console.Error.WriteLine("usage: Gallery [--scene NAME] [--screen WxH] [--prefs FILE]");
                    return 2;
            }
        }
        Player player = Player.Start(scene, prefs);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // A typed quit has already broadcast and saved, so the loop ends without sending it a
            // second time.
            if (!player.Command(line)) return 0;
        }
        // Running out of input counts as quit, so the quit broadcast and prefs save still happen.
        player.Command("quit");
        return 0;
    }
}

/// <summary>
/// Runs the frame loop and turns typed commands into input, as the touch screen would.
/// </summary>
public class Player
{
    public static Player Start(string scene, string prefsFile)
    {
        // Prefs are loaded before the scene so scripts that read them while the scene starts see
        // the stored values.
        PlayerPrefs.Load(prefsFile);
        Scenes.Register();
        Application.LoadLevel(scene);
        Player player = new Player();
        // One input-free frame lets the new scene run before the first command arrives.
        player.Frame(null);
        return player;
    }

    /// <summary>One frame; input runs first, in place of the touch screen's events.</summary>
    public void Frame(Action input)
    {
        Engine.Frame(input);
        // Only the edge flags, the keys pressed this frame and the released point are cleared;
        // buttonHeld and keysHeld stay set until Release or Key changes them.
        Input.buttonDown = false;
        Input.buttonUp = false;
        Input.keysDown.Clear();
        GUI.released = null;
    }

    public void Wait(float seconds)
    {
        // Seconds become frames at 60 a second, rounded: 0.5 gives 30 frames, 0.01 gives 1, and
        // zero or a negative value gives none.
        for (int i = 0, n = (int)Math.Round(seconds * 60); i < n; i++) Frame(null);
    }

    /// <summary>Runs one command; false after quit.</summary>
    public bool Command(string line)
    {
        string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return true;
        // Numbers are parsed in the invariant culture, so 0.5 reads the same in every locale; a
        // missing or unparsable argument throws out of Command.
        float F(int i) { return float.Parse(words[i], CultureInfo.InvariantCulture); }
        switch (words[0])
        {
            case "wait": Wait(F(1)); break;
            case "tap": Tap(words[1]); break;
            case "drag": Drag(F(1), F(2), F(3), F(4)); break;
            // The key name must match a KeyCode member name, such as Space; the hold time defaults
            // to 0.
            case "key": Key((KeyCode)Enum.Parse(typeof(KeyCode), words[1]), words.Length > 2 ? F(2) : 0); break;
            case "show": Show(words.Length > 1 ? words[1] : null); break;
            case "pause":
                // Pause also writes prefs, while resume below only broadcasts.
                Engine.Broadcast("OnApplicationPause", true);
                PlayerPrefs.Save();
                break;
            case "resume": Engine.Broadcast("OnApplicationPause", false); break;
            case "quit":
                Engine.Broadcast("OnApplicationQuit");
                PlayerPrefs.Save();
                return false;
            default: Console.WriteLine("unknown command: " + words[0]); break;
        }
        return true;
    }

    /// <summary>PATH is child names from a root joined by '/', with #N for child N.</summary>
    public static GameObject Find(string path)
    {
        string[] parts = path.Split('/');
        // The first part is matched against the scene roots by name, the first match winning; no
        // match gives null.
        Transform current = Engine.Roots().Find(r => r.name == parts[0])?.transform;
        for (int i = 1; i < parts.Length && current != null; i++)
        {
            if (parts[i].StartsWith("#"))
            {
                int index = int.Parse(parts[i].Substring(1));
                // An index past the last child gives null rather than throwing; for example
                // IdleScene/Canvas/Down/#0 is Down's first child.
                current = index < current.childCount ? current.GetChild(index) : null;
            }
            else
            {
                current = current.Find(parts[i]);
            }
        }
        return current?.gameObject;
    }

    /// <summary>A Button is clicked on release; otherwise the collider there, if switched on, gets OnMouseDown and OnMouseUp.</summary>
    public void Tap(string path)
    {
        GameObject target = Find(path);
        if (target == null || !target.activeInHierarchy)
        {
            Console.WriteLine("tap: " + path + (target == null ? " not found" : " is inactive"));
            return;
        }
        UnityEngine.UI.Button button = target.GetComponent<UnityEngine.UI.Button>();
        Collider collider = target.GetComponent<Collider>();
        // A switched-off collider only blocks the tap when there is no Button, since a Button
        // takes precedence.
        if (button == null && collider != null && !collider.enabled)
        {
            Console.WriteLine("tap: " + path + " has its collider switched off");
            return;
        }
        // Mouse messages go to whatever Physics.MouseTarget returns for the collider; with a
        // Button, no collider or a null result, the target is set as EventSystem.tapTarget for the
        // two frames and cleared afterwards.
        GameObject mouseTarget = button == null && collider != null ? Physics.MouseTarget(collider) : null;
        if (mouseTarget == null) UnityEngine.EventSystems.EventSystem.tapTarget = target;
        Frame(() =>
        {
            Press();
            if (mouseTarget != null) Engine.SendToObject(mouseTarget, "OnMouseDown");
        });
        Frame(() =>
        {
            Release();
            if (mouseTarget != null) Engine.SendToObject(mouseTarget, "OnMouseUp");
            // The Button is checked in the release frame, after the press frame has run, so one
            // switched off by then reports not interactable instead of clicking.
            if (button != null && button.interactable && button.enabled && target.activeInHierarchy) Engine.Safe(button.onClick.Invoke);
            else if (button != null) Console.WriteLine("tap: " + path + " is not interactable");
        });
        UnityEngine.EventSystems.EventSystem.tapTarget = null;
    }

    static void Press()
    {
        Input.buttonDown = true;
        Input.buttonHeld = true;
    }

    static void Release()
    {
        Input.buttonUp = true;
        Input.buttonHeld = false;
        // GUI points count y down from the top: on a 600-pixel-high screen, mouse y 100 becomes
        // 500.
        GUI.released = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
    }

    /// <summary>Press at a screen point, move to the second about 10 px a frame, release.</summary>
    public void Drag(float x1, float y1, float x2, float y2)
    {
        Vector3 from = new Vector3(x1, y1, 0), to = new Vector3(x2, y2, 0);
        // Steps are the distance over 10, rounded up and at least 1: dragging from (0,0) to (25,0)
        // gives 3 moves, to x 8.33, 16.67 and 25, so 5 frames in all with press and release.
        int steps = Math.Max(1, (int)Math.Ceiling(Vector3.Distance(from, to) / 10));
        Input.mousePosition = from;
        Frame(Press);
        for (int i = 1; i <= steps; i++)
        {
            Input.mousePosition = Vector3.LerpUnclamped(from, to, i / (float)steps);
            Frame(null);
        }
        Frame(Release);
    }

    public void Key(KeyCode key, float seconds)
    {
        Input.keysHeld.Add(key);
        Frame(() => Input.keysDown.Add(key));
        // The press frame counts toward the hold: 1 second is that frame plus 59, 60 in all; 0
        // seconds gives just the press frame, since Wait rounds -1 to no frames.
        Wait(seconds - 1 / 60f);
        Input.keysHeld.Remove(key);
    }

    /// <summary>Prints each active Text and TextMesh under PATH, and each filled Image's fill amount.</summary>
    public void Show(string path)
    {
        // A path that isn't found yields a null entry, skipped below, so nothing prints.
        foreach (GameObject root in path == null ? Engine.Roots() : new System.Collections.Generic.List<GameObject> { Find(path) })
        {
            if (root == null) continue;
            foreach (GameObject go in Engine.Descendants(root))
            {
                if (!go.activeInHierarchy) continue;
                // A Text wins over a TextMesh on the same object.
                string text = go.GetComponent<UnityEngine.UI.Text>()?.text ?? go.GetComponent<TextMesh>()?.text;
                UnityEngine.UI.Image image = go.GetComponent<UnityEngine.UI.Image>();
                if (text != null) Console.WriteLine(PathOf(go) + ": " + text);
                if (image != null && image.filled) Console.WriteLine(PathOf(go) + ": fill " + image.fillAmount.ToString("0.00", CultureInfo.InvariantCulture));
            }
        }
    }

    static string PathOf(GameObject go)
    {
        // Joins names with '/' up to the root, the same shape as Find's PATH but without #N.
        return go.transform.parent == null ? go.name : PathOf(go.transform.parent.gameObject) + "/" + go.name;
    }
}
