/*
 * Reads text commands one per line and drives the engine from them. Execute splits each line on
 * spaces and dispatches on the first word. Commands that act on the game (click, toggle, type,
 * scroll, down, move, up, pinch, key, ble) leave the switch and share one Engine.Step, so their
 * effect has a frame to settle before the next line. Reporting and timing commands return early
 * without that step. Object arguments are paths looked up through Need, and any exception inside a
 * command is printed while the loop goes on.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

// The typed commands: one a line, each command that acts is followed by one frame.
public static class Host
{
    public static void Run(TextReader input, TextWriter output)
    {
        string line;
        // QuitRequested is tested before reading, so a quit raised by game code stops the loop
        // without consuming another input line; end of input also stops it.
        while (!Engine.QuitRequested && (line = input.ReadLine()) != null)
            if (!Execute(line, output)) break;
    }

    // Runs one command; false for quit.
    public static bool Execute(string line, TextWriter o)
    {
        // RemoveEmptyEntries keeps runs of spaces from making empty arguments. Blank lines and
        // lines starting with # do nothing and keep the loop running.
        var a = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (a.Length == 0 || a[0].StartsWith("#")) return true;
        try
        {
            GameObject g;
            switch (a[0])
            {
                case "quit": return false;
                case "frames": Engine.Step(int.Parse(a[1])); return true;
                // Seconds become frames at 60 per second: "wait 0.5" gives Math.Round(30.0) = 30
                // frames.
                case "wait": Engine.Step((int)Math.Round(F(a[1]) * 60)); return true;
                case "click":
                case "toggle":
                    // Need has already printed the reason when it returns null; returning true
                    // skips the command and takes no frame.
                    if ((g = Need(a, o)) == null) return true;
                    Behaviour c = a[0] == "click" ? g.GetComponent<Button>() : g.GetComponent<Toggle>();
                    // The command needs the component to be present and enabled and the object to
                    // be active in the hierarchy; otherwise it is reported and no frame is
                    // stepped.
                    if (c == null || !c.enabled || !g.activeInHierarchy) { o.WriteLine(a[1] + " isn't clickable"); return true; }
                    // A Toggle is flipped by setting isOn, not through a click event.
                    if (c is Button b) b.onClick.Invoke(); else ((Toggle)c).isOn = !((Toggle)c).isOn;
                    break;
                case "type":
                    if ((g = Need(a, o)) == null) return true;
                    var text = g.GetComponent<Text>();
                    if (text == null) { o.WriteLine(a[1] + " has no Text"); return true; }
                    // The text is taken from the raw line so its inner spaces survive. For "type
                    // Canvas/Name hello world", at lands just after "Canvas/Name", and
                    // Substring(at + 1) skips the one separating space to give "hello world". A
                    // line that ends at the path gives "".
                    int at = line.IndexOf(a[1], StringComparison.Ordinal) + a[1].Length;
                    text.text = at < line.Length ? line.Substring(at + 1) : "";
                    break;
                case "scroll":
                    if ((g = Need(a, o)) == null) return true;
                    // a[2] is the normalized horizontal position, from 0 at the left to 1 at the
                    // right.
                    g.GetComponent<ScrollRect>().horizontalNormalizedPosition = F(a[2]);
                    break;
                case "down":
                case "move":
                    Vector2 p;
                    // Two numbers after the command are screen pixels; a single argument is a path
                    // whose screen point is used instead.
                    if (a.Length > 2) p = new Vector2(F(a[1]), F(a[2]));
                    else if ((g = Need(a, o)) == null) return true;
                    else p = ScreenPoint(g);
                    if (a[0] == "down") Engine.PointerDown(p); else Engine.PointerMove(p);
                    break;
                case "up": Engine.PointerUp(); break;
                case "pinch": Pinch(F(a[1])); break;
                case "key":
                    // The key name is matched ignoring case. The key is held for a[2] frames, and
                    // the shared step after the switch adds one more frame with it released.
                    var key = (KeyCode)Enum.Parse(typeof(KeyCode), a[1], true);
                    Engine.SetKey(key, true);
                    Engine.Step(int.Parse(a[2]));
                    Engine.SetKey(key, false);
                    break;
                case "ble":
                    // Readings are written onto the shared controller. For x and o, "1" means
                    // pressed and anything else released; gyro takes x, y, z, w in that order.
                    var ble = ParkGlobalManager.Instance.bLEController;
                    switch (a[1])
                    {
                        case "x": ble.ButtonXDown = a[2] == "1"; break;
                        case "o": ble.ButtonODown = a[2] == "1"; break;
                        case "joy": ble.Joystick = new Vector2(F(a[2]), F(a[3])); break;
                        case "gyro": ble.GyroPosture = new Quaternion(F(a[2]), F(a[3]), F(a[4]), F(a[5])); break;
                        default: o.WriteLine("unknown ble reading: " + a[1]); return true;
                    }
                    break;
                case "print":
                    // Without a path every root is printed. Printing returns before the shared
                    // step, so it never advances the game.
                    if (a.Length < 2) foreach (var root in Engine.Roots) Print(root.transform, 0, o);
                    else if ((g = Need(a, o)) != null) Print(g.transform, 0, o);
                    return true;
                default: o.WriteLine("unknown command: " + a[0]); return true;
            }
            Engine.Step();
        }
        catch (Exception e)
        {
            // Parse errors and missing arguments end up here too; the type name and message are
            // printed and true keeps the loop going.
            o.WriteLine("error in '" + line + "': " + e.GetType().Name + ": " + e.Message);
        }
        return true;
    }

    /// <summary>
    /// Adding 0.0 turns a rounded -0 into +0, so a value like -0.001 prints as 0.
    /// </summary>
    static double R(float v) => Math.Round(v, 2) + 0.0; // no "-0"

    /// <summary>
    /// The invariant culture makes "0.5" parse the same under any system locale.
    /// </summary>
    static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    static GameObject Need(string[] a, TextWriter o)
    {
        var g = a.Length > 1 ? Engine.Find(a[1]) : null;
        if (g == null) o.WriteLine("no object: " + (a.Length > 1 ? a[1] : "(no path)"));
        return g;
    }

    // UI objects (with a RectTransform) are at their pixel position; world objects go through the main camera.
    static Vector2 ScreenPoint(GameObject g)
    {
        // The Ui helper in Scenes sets world positions in pixels, so a RectTransform object's
        // position is already a screen point.
        Vector3 p = g.GetComponent<RectTransform>() != null ? g.transform.position : Camera.main.WorldToScreenPoint(g.transform.position);
        return new Vector2(p.x, p.y);
    }

    // First finger held left of the board, the second moves away (PIXELS > 0) or closer over four frames.
    static void Pinch(float pixels)
    {
        var one = new Vector2(300, 540);
        // For pinch 50 the second finger starts 100 px right and goes to 112.5, 125, 137.5 and
        // 150. For pinch -50 it starts at 150 and ends at 100, so the fingers never meet.
        float start = 100 + Math.Max(0, -pixels);
        Engine.PointerDown(one);
        Engine.SecondTouch(one + new Vector2(start, 0));
        Engine.Step();
        for (int i = 1; i <= 4; i++)
        {
            Engine.SecondTouch(one + new Vector2(start + pixels * i / 4, 0));
            Engine.Step();
        }
        // The second touch is lifted before the first finger. Pinch takes five frames, plus the
        // one Execute adds.
        Engine.SecondTouch(null);
        Engine.PointerUp();
    }

    static void Print(Transform t, int depth, TextWriter o)
    {
        var g = t.gameObject;
        var p = t.position;
        // Each line is the name indented two spaces per depth, the object's own active flag and
        // its world position rounded to two decimals.
        var s = new StringBuilder().Append(' ', depth * 2).Append(g.name).Append(g.activeSelf ? " active" : " inactive")
            .Append(string.Format(CultureInfo.InvariantCulture, " ({0:0.##}, {1:0.##}, {2:0.##})", R(p.x), R(p.y), R(p.z)));
        var text = g.GetComponent<Text>();
        // Newlines are escaped so every object stays on one output line.
        if (text != null) s.Append(" text=\"").Append(text.text.Replace("\n", "\\n")).Append('"');
        var toggle = g.GetComponent<Toggle>();
        if (toggle != null) s.Append(" isOn=").Append(toggle.isOn);
        var button = g.GetComponent<Button>();
        if (button != null) s.Append(button.enabled ? " button=enabled" : " button=disabled");
        var scroll = g.GetComponent<ScrollRect>();
        if (scroll != null) s.Append(" scroll=").Append(R(scroll.horizontalNormalizedPosition));
        var cam = g.GetComponent<Camera>();
        if (cam != null) s.Append(" size=").Append(R(cam.orthographicSize));
        var item = g.GetComponent<ItemBase>();
        if (item != null) s.Append(" signal=").Append(item.GetSignalValue);
        o.WriteLine(s.ToString());
        // The tree is printed depth first, children in index order.
        for (int i = 0; i < t.childCount; i++) Print(t.GetChild(i), depth + 1, o);
    }
}
