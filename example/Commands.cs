/*
 * Drives the game from text: Run splits a line into words, dispatches on the first, and turns it
 * into simulated input, engine frames or a text dump of the scene. Input commands set key, mouse
 * or scroll state through Input and most then step EngineHost so the game's Update reads them.
 * Find resolves object names for aim, click and slider, and Show walks the scene tree through
 * Describe. An exception from a command is caught and printed as one error line, so a bad line
 * does not stop the loop, and the return value reports whether EngineHost has been asked to quit.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using TMPro;
using Unity.Cinemachine;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The typed commands of the start, one a line; frames run EngineHost.FrameTime each.
/// </summary>
public static class Commands
{
    /// <summary>
    /// Number of frames Aim spreads a turn over; each frame moves the remaining angle divided by
    /// the frames left, so the last frame lands on the target direction.
    /// </summary>
    const int AimFrames = 5;

    /// <summary>Runs one command line, writing to Console.Out. False once the program should end
    /// (quit, or the game asked to quit).</summary>
    public static bool Run(string line)
    {
        // Splitting on null separators breaks on any whitespace and drops empty entries, so "
        // wait   2 " gives ["wait", "2"].
        var a = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        // Blank lines and lines starting with # run no frame, but a quit asked for earlier still
        // ends the loop.
        if (a.Length == 0 || a[0].StartsWith("#"))
            return !EngineHost.QuitRequested;
        try
        {
            switch (a[0].ToLowerInvariant())
            {
                case "quit": return false;
                case "wait": EngineHost.Run(F(a[1])); break;
                // Holds or releases without stepping, so several keys can change before the next
                // wait or press.
                case "key": Input.SetKey(Key(a[1]), a[2].ToLowerInvariant() switch { "down" => true, "up" => false, _ => throw new FormatException("down or up") }); break;
                // Two frames: one with the key down and one after its release, so the game sees
                // both the press and the release.
                case "press":
                    Input.SetKey(Key(a[1]), true);
                    EngineHost.Step();
                    Input.SetKey(Key(a[1]), false);
                    EngineHost.Step();
                    break;
                case "mouse": Input.SetMousePosition(new Vector3(F(a[1]), F(a[2]), 0)); break;
                case "look": Input.SetMouseDelta(F(a[1]), F(a[2])); EngineHost.Step(); break;
                case "wheel": Input.SetScroll(F(a[1])); EngineHost.Step(); break;
                case "aim": Aim(Find(a[1])); break;
                case "click": EngineHost.Click(Find(a[1])); break;
                case "slider": Find(a[1]).GetComponent<Slider>().value = F(a[2]); break;
                case "show": Console.Out.Write(Show()); break;
                default: Console.Out.WriteLine($"unknown command: {a[0]}"); break;
            }
        }
        catch (Exception e)
        {
            // A missing argument arrives here as IndexOutOfRangeException and a bad number as
            // FormatException; the line is reported and the loop goes on.
            Console.Out.WriteLine($"error: {line.Trim()}: {e.GetType().Name}: {e.Message}");
        }
        return !EngineHost.QuitRequested;
    }

    /// <summary>
    /// Invariant culture, so "0.5" parses the same whatever the machine's locale.
    /// </summary>
    static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    /// <summary>
    /// Case-insensitive, so "space" and "Space" both give KeyCode.Space; an unknown name throws and
    /// Run reports it.
    /// </summary>
    static KeyCode Key(string s) => Enum.Parse<KeyCode>(s, true);

    /// <summary>The named object of the loaded scene, active ones first; "Parent/Child" picks a
    /// child by path (e.g. "ChickenOpenedNotification/ApplyButton").</summary>
    public static GameObject Find(string name)
    {
        var parts = name.Split('/', 2);
        // GameObject.Find sees active objects only; the fallback scans SceneObjects by exact name,
        // which can also reach an inactive object such as a hidden notification.
        var go = GameObject.Find(parts[0]) ?? EngineHost.SceneObjects.FirstOrDefault(g => g != null && g.name == parts[0]);
        // Only the first slash splits, so "A/B/C" looks up the path "B/C" under A.
        if (go != null && parts.Length > 1)
            go = go.transform.Find(parts[1])?.gameObject;
        return go ?? throw new ArgumentException($"no object named {name}");
    }

    /// <summary>Turns the view to the object through the look input over a few frames, as a
    /// mouse would: the needed pan and tilt change divided by the current gains; then one still
    /// frame, so what looks through the camera sees the object.</summary>
    static void Aim(GameObject target)
    {
        // The first active object with a look input controller is the one turned; its pan/tilt
        // component holds the current view angles.
        var look = EngineHost.SceneObjects.Select(g => g != null && g.activeInHierarchy ? g.GetComponent<CinemachineInputAxisController>() : null).FirstOrDefault(c => c != null)
            ?? throw new InvalidOperationException("no look input in this scene");
        var panTilt = look.GetComponent<CinemachinePanTilt>();
        for (int left = AimFrames; left > 0; left--)
        {
            Vector3 d = target.transform.position - look.transform.position;
            float pan = Mathf.Atan2(d.x, d.z) * Mathf.Rad2Deg;
            // Tilt is negated so a target above gives a negative value: a target 1 up and 1 ahead
            // gives pan 0, tilt -45.
            float tilt = -Mathf.Atan2(d.y, new Vector2(d.x, d.z).magnitude) * Mathf.Rad2Deg;
            // DeltaAngle takes the short way round, so from pan 350 to 10 the step is +20/left,
            // not -340/left.
            float dx = Mathf.DeltaAngle(panTilt.PanAxis.Value, pan) / left, dy = (tilt - panTilt.TiltAxis.Value) / left;
            // Defaults used when no controller name contains X or Y.
            float gx = 1, gy = -1;
            foreach (var c in look.Controllers)
                if (c.Name.Contains("X")) gx = c.Input.Gain;
                else if (c.Name.Contains("Y")) gy = c.Input.Gain;
            // Dividing by the gain turns the wanted angle change into mouse delta; a zero gain
            // sends no delta instead of dividing by zero.
            Input.SetMouseDelta(gx == 0 ? 0 : dx / gx, gy == 0 ? 0 : dy / gy);
            EngineHost.Step();
        }
        EngineHost.Step();
    }

    /// <summary>What the screen shows: scene, time scale, cursor, then every active object
    /// (indented under its parent) with its position and visible state.</summary>
    public static string Show()
    {
        var s = new StringBuilder();
        var scene = SceneManager.GetActiveScene();
        // Formatted with invariant culture so the dump reads the same in any locale.
        s.AppendLine(FormattableString.Invariant($"scene {scene.buildIndex} {scene.name}, timeScale {Time.timeScale:0.##}, time {Time.time:0.00}, cursor {(Cursor.visible ? "visible" : "hidden")} {Cursor.lockState}"));
        // Only root objects start the walk; Describe recurses into their children.
        foreach (var go in EngineHost.SceneObjects.Where(g => g != null && g.transform.parent == null))
            Describe(go.transform, 0, s);
        return s.ToString();
    }

    static void Describe(Transform t, int depth, StringBuilder s)
    {
        var go = t.gameObject;
        // An inactive object is skipped with its whole subtree, since its children are never
        // reached.
        if (!go.activeSelf)
            return;
        var p = t.position;
        // Two spaces per depth level show the parent chain.
        s.Append(' ', depth * 2).Append(FormattableString.Invariant($"{go.name} ({p.x:0.##}, {p.y:0.##}, {p.z:0.##})"));
        if (go.TryGetComponent(out CinemachinePanTilt look)) s.Append(FormattableString.Invariant($" pan {look.PanAxis.Value:0.#} tilt {look.TiltAxis.Value:0.#}"));
        if (go.TryGetComponent(out CinemachineCamera cam)) s.Append(FormattableString.Invariant($" fov {cam.Lens.FieldOfView:0.#}"));
        if (go.TryGetComponent(out TMP_Text text)) s.Append($" text \"{text.text}\"");
        if (go.TryGetComponent(out Image image) && image.sprite != null) s.Append($" sprite {image.sprite.name}");
        if (go.TryGetComponent(out Slider slider)) s.Append(FormattableString.Invariant($" slider {slider.value:0.##}"));
        if (go.TryGetComponent(out CanvasGroup group)) s.Append(FormattableString.Invariant($" alpha {group.alpha:0.##}"));
        if (go.TryGetComponent(out Renderer renderer) && renderer.material != null) s.Append($" material {renderer.material.name}");
        // Trigger and audio parts appear only when LastTrigger or LastPlayed is set.
        if (go.TryGetComponent(out Animator animator) && animator.LastTrigger != null) s.Append($" trigger {animator.LastTrigger}");
        foreach (var audio in go.GetComponents<AudioSource>().Where(a => a.LastPlayed != null))
            s.Append($" audio {audio.LastPlayed.name}{(audio.isPlaying ? " playing" : "")}");
        s.AppendLine();
        foreach (Transform child in t)
            Describe(child, depth + 1, s);
    }
}
