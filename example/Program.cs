/*
 * Drives the game from text commands. Main picks a save folder and builds the scene with
 * Scene.Load, then passes each line of standard input to Player.Execute until input ends or
 * Engine.QuitRequested turns true. Execute splits a line into a command word and invariant-culture
 * numbers. Input commands move time forward only by calling Engine.Frame through Frames, and they
 * hold a key or mouse button across those frames. Show reads the live GameController, Visuals and
 * scene components, so show can be placed between commands to print what each input changed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// The engine's part: loads the scene, then reads commands from standard input, one a line, until
/// the input ends or the game quits. Save folder: --save PATH, or GAME_SAVE, or ./save.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        // A "--save" given as the last argument has no value after it, so the at + 1 check falls
        // through to GAME_SAVE and then to "save", just as if the flag were absent.
        int at = Array.IndexOf(args, "--save");
        string save = at >= 0 && at + 1 < args.Length ? args[at + 1] : Environment.GetEnvironmentVariable("GAME_SAVE") ?? "save";
        // GetFullPath resolves a relative folder such as the default "save" against the current
        // directory.
        Scene.Load(Path.GetFullPath(save));
        // QuitRequested is checked before each read, so no further line is read once the game
        // quits.
        string line;
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null) Player.Execute(line);
    }
}

/// <summary>The commands: frames, key, click, rclick, drag, hover, focus and show.</summary>
public static class Player
{
    /// <summary>
    /// Frames spent at each point after the first in Drag; a three-point drag lasts 1 + 2 × 20 + 1
    /// = 42 frames.
    /// </summary>
    public const int DragFrames = 20;

    public static void Execute(string line)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return;
        // An argument that is not a number becomes 0 instead of failing, so "frames x" runs no
        // frames. Each case indexes numbers directly, so a command must carry every number it
        // reads.
        var numbers = words.Skip(1).Select(w => float.TryParse(w, NumberStyles.Float, CultureInfo.InvariantCulture, out var f) ? f : 0).ToArray();
        switch (words[0])
        {
            case "frames": Frames((int)numbers[0]); break;
            case "key":
                // The key name is matched to KeyCode ignoring case, then held for exactly one
                // frame and released.
                Engine.HoldKey(Enum.Parse<KeyCode>(words[1], true));
                Frames(1);
                Engine.ReleaseKeys();
                break;
            case "click": Click(new Vector2(numbers[0], numbers[1]), 0); break;
            case "rclick": Click(new Vector2(numbers[0], numbers[1]), 1); break;
            case "drag":
                // Numbers pair up as x y points, and an odd trailing number is dropped: "drag 0 0
                // 1 1 2" gives (0,0) and (1,1).
                var points = Enumerable.Range(0, numbers.Length / 2).Select(i => new Vector2(numbers[2 * i], numbers[2 * i + 1])).ToList();
                Drag(points);
                break;
            // Runs no frame, so the new pointer position is seen only by the next command that
            // runs frames.
            case "hover": Engine.MouseWorld = new Vector2(numbers[0], numbers[1]); break;
            case "focus": Engine.Focus(words[1] == "on"); break;
            case "show": Console.Write(Show()); break;
            default: Console.WriteLine("unknown command: " + words[0]); break;
        }
    }

    public static void Frames(int count)
    {
        // Stops early once the game asks to quit.
        for (int i = 0; i < count && !Engine.QuitRequested; i++) Engine.Frame();
    }

    public static void Click(Vector2 at, int button)
    {
        // Press and release fall on separate frames, so components see the button go down on the
        // first frame and up on the second.
        Engine.MouseWorld = at;
        Engine.SetMouseButton(button, true);
        Frames(1);
        Engine.SetMouseButton(button, false);
        Frames(1);
    }

    /// <summary>Down at the first point, moved to each next point a few frames apart, up at the last.</summary>
    public static void Drag(IList<Vector2> points)
    {
        // Needs at least one point; with a single point the button goes down and up one frame
        // apart without moving.
        Engine.MouseWorld = points[0];
        Engine.SetMouseButton(0, true);
        Frames(1);
        foreach (var p in points.Skip(1))
        {
            Engine.MouseWorld = p;
            Frames(DragFrames);
        }
        Engine.SetMouseButton(0, false);
        Frames(1);
    }

    /// <summary>
    /// Invariant culture, at most two decimals: x 1.5 and y -2.0 print as (1.5, -2).
    /// </summary>
    static string At(Transform t) => string.Format(CultureInfo.InvariantCulture, "({0:0.##}, {1:0.##})", t.position.x, t.position.y);

    /// <summary>A line of the game's state, then a line for each active object that takes a click.</summary>
    public static string Show()
    {
        var o = new StringWriter();
        var gc = Services.GameController;
        // While the Game root is inactive, only the pre-game phase is printed: title if a WakeUp
        // is found, otherwise intro.
        if (!Scene.Game.activeInHierarchy)
        {
            o.WriteLine(Object.FindObjectOfType<WakeUp>() != null ? "title: press any key" : "intro");
            return o.ToString();
        }
        o.WriteLine($"gameMode={gc.gameMode} level={gc.level} name=\"{gc.levelName.text}\" inLevelSelect={gc.inLevelSelect} page={gc.grid.currentLevelSelect} " +
                    $"won={gc.won} moves={gc.pastMoves.Count} timesMoved={gc.timesMoved} score={gc.score} errors={gc.errorsMade} palette={Services.Visuals.which} " +
                    $"menuOn={gc.menuOn} assistMode={gc.assistMode} muted={Services.AudioManager.muted} haptics={Services.Haptics.on}");
        // walls lists, as digits, the edge indices 0 to 5 whose type is Wall, for example 035; an
        // empty value means no walls.
        foreach (var h in gc.hexes)
            o.WriteLine($"hex {h.name} at {At(h.transform)} walls={string.Concat(Enumerable.Range(0, 6).Where(i => h.edgeTypes[i] == Edge.Wall))} inactive={h.inactive}");
        foreach (var s in gc.shapes)
            o.WriteLine($"shape {s.sides}/{s.originalSides} {s.GetType().Name} on {s.hex.name} at {At(s.transform)}");
        // Any of these lookups may find nothing; null entries are skipped below.
        var buttons = new Component[] {
            Object.FindObjectOfType<MenuButton>(), Object.FindObjectOfType<UndoButton>(), Object.FindObjectOfType<PreviousLevelButton>(),
            Object.FindObjectOfType<PreviousLevelSelectPage>(), Object.FindObjectOfType<NextLevelButton>(), Object.FindObjectOfType<NewGameButton>(),
            Object.FindObjectOfType<DebugSkipButton>(), Object.FindObjectOfType<AssistMode>(), Object.FindObjectOfType<HapticsButton>(),
            Object.FindObjectOfType<AudioManager>(), Object.FindObjectOfType<mouseScript2>(), Object.FindObjectOfType<SoldaRioLinks>() };
        foreach (var b in buttons.Where(b => b != null)) o.WriteLine($"button {b.GetType().Name} at {At(b.transform)}");
        foreach (var p in Services.Visuals.GetComponentsInChildrenOf<PaletteButton>())
            o.WriteLine($"swatch {p.which} unlocked={Services.Visuals.palettesUnlocked[p.which]} at {At(p.transform)}");
        return o.ToString();
    }

    /// <summary>The T on each direct child.</summary>
    public static IEnumerable<T> GetComponentsInChildrenOf<T>(this Component c) where T : Component
    {
        // Only direct children are searched, and results are produced lazily as the caller
        // enumerates.
        for (int i = 0; i < c.transform.childCount; i++)
        {
            var found = c.transform.GetChild(i).GetComponent<T>();
            if (found != null) yield return found;
        }
    }
}
