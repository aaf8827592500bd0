/*
 * Load builds a scene through Scenes.Builders and runs a first frame. Each Run call then parses
 * one command line, drives Input, Application or the UI components, and advances Engine.Frame.
 * After every frame, texts that changed are reported, and a moved camera is reported at most once
 * a game second. shownTexts and lastCameraY carry that state between frames. Show and help only
 * print and never advance time. Live reads only components on active objects, so anything on an
 * inactive screen cannot be clicked, typed into or shown.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Runs the engine loop and turns typed commands into touches, clicks, typing, waits, pause and resume. While frames run
/// it prints what changes on the screen: texts, animations started and the camera's height once a second.
/// </summary>
public class Host
{
    /// <summary>
    /// {0} and {1} are filled with Screen.width and Screen.height when help prints this.
    /// </summary>
    const string Help = @"commands, one a line (positions in pixels of a {0}x{1} screen, from the bottom left):
  tap X Y          touch and let go
  press X Y        touch and hold
  move X Y         move the held touch
  release          let go
  click NAME       click a button
  type NAME TEXT   type into a field and end editing
  wait SECONDS     let game time pass
  pause / resume   the app goes to the background and comes back
  key escape       press Escape (quits)
  show [NAME]      the active screen's texts and buttons and the visible objects (or those whose name holds NAME)
  help             this text";

    readonly TextWriter output;
    /// <summary>
    /// Holds the last value printed for each Text or TextMeshPro, so Frame reports a text only when
    /// it changes. Load clears it, so a new scene prints every text again.
    /// </summary>
    readonly Dictionary<Behaviour, string> shownTexts = new Dictionary<Behaviour, string>();
    /// <summary>
    /// lastCameraY starts as NaN, so the first camera report always prints. nextCameraReport starts
    /// at 0, so the first Frame that has a main camera reports.
    /// </summary>
    float lastCameraY = float.NaN, nextCameraReport;

    public Host(TextWriter output)
    {
        this.output = output;
    }

    public bool Load(string scene)
    {
        // An unknown scene name loads nothing and returns false, and Program then prints the list
        // of scene names.
        if (!Scenes.Builders.TryGetValue(scene, out var build)) return false;
        SceneManager.LoadScene(scene, build);
        shownTexts.Clear();
        // Runs one frame at once, so the scene's starting texts are printed before any command.
        Frame();
        return true;
    }

    public void Run(string line)
    {
        // The limit of three keeps everything after the second word together, so "type name hello
        // world" leaves "hello world" in words[2].
        string[] words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return;
        string arg = words.Length > 1 ? words[1] : null;
        switch (words[0])
        {
            // Two frames, so the game sees the touch held during one frame and released in the
            // next.
            case "tap":
                // Point reads words[1] and words[2]. A missing or non-numeric coordinate throws,
                // and Run does not catch it.
                Input.Press(Point(words));
                Frame();
                Input.Release();
                Frame();
                break;
            case "press":
                Input.Press(Point(words));
                Frame();
                break;
            case "move":
                Input.Move(Point(words));
                Frame();
                break;
            case "release":
                Input.Release();
                Frame();
                break;
            case "click":
                var button = Find<Button>(arg);
                // A false result from Click is reported as not usable. A frame runs either way.
                if (button == null) output.WriteLine("no button " + arg);
                else if (!button.Click()) output.WriteLine(arg + " is not usable");
                Frame();
                break;
            case "type":
                var field = Find<InputField>(arg);
                if (field == null) output.WriteLine("no field " + arg);
                else
                {
                    // With no text after the name, the field is emptied. onEndEdit is then invoked
                    // with the new text, as ending an edit would.
                    field.text = words.Length > 2 ? words[2] : "";
                    field.onEndEdit.Invoke(field.text);
                }
                Frame();
                break;
            case "wait":
                float seconds = float.Parse(arg, CultureInfo.InvariantCulture);
                // Frames run until game time reaches the end, less 1e-4 so that rounding in summed
                // frame times does not add a frame. For example, "wait 1" at 2.0s stops once
                // Time.time reaches 2.9999. A quit from Escape ends the wait early.
                for (float end = Time.time + seconds - 1e-4f; Time.time < end && !Application.hasQuit;) Frame();
                break;
            case "pause":
                // No frame runs while paused. Focus is lost before pausing and returned before
                // resuming, and resume then runs one frame.
                Application.SetFocus(false);
                Application.SetPause(true);
                break;
            case "resume":
                Application.SetFocus(true);
                Application.SetPause(false);
                Frame();
                break;
            case "key":
                // Only escape is recognized; any other key just runs a frame.
                if (arg == "escape") Input.PressKey(KeyCode.Escape);
                Frame();
                break;
            case "show":
                Show(arg);
                break;
            case "help":
                output.WriteLine(Help, Screen.width, Screen.height);
                // Lists each active RectTransform's pixel rectangle, for example the main scene's
                // StartZone as x 0..540, y 240..720.
                foreach (var zone in Live<RectTransform>())
                    output.WriteLine($"{zone.name}: x {zone.rect.x}..{zone.rect.x + zone.rect.width}, y {zone.rect.y}..{zone.rect.y + zone.rect.height}");
                break;
            default:
                output.WriteLine("unknown command " + words[0] + "; help lists them");
                break;
        }
    }

    void Frame()
    {
        Engine.Frame();
        // Only enabled Text and TextMeshPro components are checked.
        foreach (var text in Live<Behaviour>().Where(b => b.enabled && (b is Text || b is TextMeshPro)))
        {
            string value = TextOf(text);
            // Unchanged texts are skipped. An empty value is stored but not printed, so clearing a
            // text is silent and its next value prints.
            if (shownTexts.TryGetValue(text, out var last) && last == value) continue;
            shownTexts[text] = value;
            if (value != "") output.WriteLine($"[{Time.time:F2}s] {text.name}: {value.Replace("\n", " ")}");
        }
        Camera camera = Camera.main;
        // Camera reports are throttled to one per second of game time.
        if (camera == null || Time.time < nextCameraReport) return;
        nextCameraReport = Time.time + 1;
        float y = camera.transform.position.y;
        // Prints only on the first report or when the height moved more than 0.01 since the last
        // one. For example, 0 followed by -0.005 prints nothing the second time.
        if (Mathf.Abs(y - lastCameraY) > 0.01f || float.IsNaN(lastCameraY)) output.WriteLine($"[{Time.time:F2}s] camera y {y:F1}");
        lastCameraY = y;
    }

    void Show(string filter)
    {
        // The filter narrows only the object list below; screens, texts, buttons and fields are
        // always listed.
        foreach (var screen in Live<Transform>().Where(t => t.name.EndsWith("Screen")))
            output.WriteLine("screen " + screen.name);
        foreach (var text in Live<Text>().Where(t => t.enabled))
            output.WriteLine($"text {text.name}: {text.text} {Color(text.color)}");
        foreach (var button in Live<Button>())
            output.WriteLine($"button {button.name}: {(button.interactable ? "usable" : "not usable")}");
        foreach (var field in Live<InputField>())
            output.WriteLine($"field {field.name}: {field.text}");
        // The camera's view rectangle in world units, which Near tests each object against.
        Bounds view = Util.Utility.GetCameraBounds();
        foreach (var c in Live<Component>().Where(c => filter == null || c.name.Contains(filter)))
        {
            // A sprite is listed only if it is enabled, assigned, not fully transparent and
            // overlapping the view. A text is tested as a zero-size box at its position. A line is
            // listed only with exactly two points. Anything else yields null and is skipped.
            string what = c switch
            {
                SpriteRenderer sp when sp.enabled && sp.sprite && sp.color.a > 0 && Near(sp.bounds, view) =>
                    $"sprite {sp.sprite.name}{(sp.color.a < 1 ? $" alpha {sp.color.a:F2}" : "")}{(sp.flipX ? " flipped" : "")}",
                TextMeshPro tmp when tmp.enabled && tmp.text != "" && tmp.color.a > 0 && Near(new Bounds(tmp.transform.position, Vector3.zero), view) =>
                    $"text \"{tmp.text.Replace("\n", " ")}\" {Color(tmp.color)}",
                LineRenderer line when line.enabled && line.positionCount == 2 => $"line {line.GetPosition(0)} to {line.GetPosition(1)}",
                ParticleSystem ps when ps.isPlaying => "particles playing",
                _ => null
            };
            if (what == null) continue;
            // Rotation and scale are printed only when they differ from zero and one.
            Vector3 rotation = c.transform.eulerAngles, scale = c.transform.lossyScale;
            output.WriteLine($"{c.name} {c.transform.position}{(rotation != Vector3.zero ? " rotation " + rotation : "")}" +
                $"{(scale != Vector3.one ? " scale " + scale : "")} {what}");
        }
    }

    /// <summary>
    /// Tests overlap on x and y only, with edges inclusive, so an object just touching the view
    /// counts.
    /// </summary>
    static bool Near(Bounds b, Bounds view) =>
        b.max.x >= view.min.x && b.min.x <= view.max.x && b.max.y >= view.min.y && b.min.y <= view.max.y;

    /// <summary>
    /// Alpha is ignored. An rgb sum below 0.3 prints as black and above 2.7 as white; for example,
    /// (0.1, 0.1, 0.05) sums to 0.25 and prints (black).
    /// </summary>
    static string Color(Color c) => c.r + c.g + c.b < 0.3f ? "(black)" : c.r + c.g + c.b > 2.7f ? "(white)" : c.ToString();

    /// <summary>
    /// Callers pass only Text or TextMeshPro; any other Behaviour makes the cast throw.
    /// </summary>
    static string TextOf(Behaviour b) => b is Text t ? t.text : ((TextMeshPro)b).text;

    static Vector2 Point(string[] words) =>
        new Vector2(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture));

    /// <summary>
    /// Returns the first active component of type T whose name matches exactly, or null.
    /// </summary>
    static T Find<T>(string name) where T : Component => Live<T>().FirstOrDefault(c => c.name == name);

    /// <summary>
    /// ToList fixes the result when called, so each caller sees the active objects as they were at
    /// that moment.
    /// </summary>
    static IEnumerable<T> Live<T>() where T : Component =>
        Engine.Objects.Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<T>()).ToList();
}
