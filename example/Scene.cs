/*
 * Builds the whole game scene in code and sets every component field that the game scripts read.
 * Root creates each top-level object inactive and Child hangs objects beneath it, so no component
 * runs while its fields are being filled. At the end only the camera and the Intro root are
 * activated; Game, Title and Prefabs stay inactive. Level texts, level names and palettes are read
 * from the Data folder, and audio clips carry only names. Load sets Application's save and
 * streaming paths and starts a new scene, so it must run before any frame.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Video;

/// <summary>
/// The game's scene, built in code the way the engine would load it: every object built inactive,
/// prefabs kept under an inactive holder where they never run, then the scene activated.
/// </summary>
public static class Scene
{
    public static GameObject Game { get; private set; }
    /// <summary>
    /// Based on the executable's folder, not the current directory, so a run from any folder finds
    /// the same data.
    /// </summary>
    public static string DataPath => Path.Combine(AppContext.BaseDirectory, "Data");

    /// <summary>Starts a fresh scene saving to savePath, and activates it.</summary>
    public static void Load(string savePath)
    {
        // Called first so that every object created below goes into a new, empty scene.
        Engine.NewScene();
        // Creates the save folder if it is missing; an existing folder and its contents are left
        // as they are.
        Directory.CreateDirectory(savePath);
        Application.persistentDataPath = savePath;
        Application.streamingAssetsPath = Path.Combine(DataPath, "StreamingAssets");

        var camera = Root("Main Camera").AddComponent<Camera>();
        // Placed back along z so it faces objects at z = 0.
        camera.transform.position = new Vector3(0, 0, -10);

        // The Prefabs root is never activated, so templates under it never run their own Start or
        // Update.
        var prefabs = Root("Prefabs");
        var edge = Child(prefabs, "Edge");
        edge.AddComponent<LineRenderer>();
        var shape = Child(prefabs, "Shape");
        shape.AddComponent<LineRenderer>();
        Child(shape, "Text").AddComponent<TextMeshPro>().text = "<sprite=0>";
        var hexPrefab = Child(prefabs, "Hex");
        hexPrefab.AddComponent<LineRenderer>();
        var hex = hexPrefab.AddComponent<Hex>();
        // The hex prefab references the Shape and Edge templates built just above.
        hex.shapePrefab = shape;
        hex.debugLinePrefab = edge;
        var connector = Child(prefabs, "Connector");
        connector.AddComponent<LineRenderer>();
        connector.AddComponent<Connector>();
        Child(connector, "Anchor").AddComponent<LineRenderer>();
        var swatch = Child(prefabs, "PaletteButton");
        swatch.AddComponent<LineRenderer>();
        swatch.AddComponent<PaletteButton>().size = 1;
        Child(swatch, "Outline").AddComponent<LineRenderer>();
        var audioPrefab = Child(prefabs, "Audio");
        audioPrefab.AddComponent<AudioSource>();
        // This tutorial display sits under the inactive Prefabs root and is also handed to the
        // controller below.
        var tutorialPrefab = Child(prefabs, "TutorialDisplay");
        tutorialPrefab.AddComponent<LineRenderer>();
        var tutorial = tutorialPrefab.AddComponent<TutorialDisplay>();
        tutorial.size = 1;
        tutorial.rightClickLevel = 2;

        // Read once; the same list is shared by WakeUp and Visuals.
        var palettes = Palettes();
        // Kept in the static property that Show checks, and used locally for wiring.
        var game = Game = Root("Game");

        var intro = Root("Intro");
        var title = Root("Title");
        // These references link the intro, title and game roots: Intro gets its own VideoPlayer
        // and the Title's WakeUp, and WakeUp.obj is the Game root.
        intro.AddComponent<IntroWakeUp>().video = intro.AddComponent<VideoPlayer>();
        var wakeUp = title.AddComponent<WakeUp>();
        intro.GetComponent<IntroWakeUp>().wakeUp = wakeUp;
        wakeUp.palettes = palettes;
        wakeUp.mine = title.AddComponent<SpriteRenderer>();
        wakeUp.levelsButton = Child(title, "LevelsButton").AddComponent<SpriteRenderer>();
        wakeUp.awayPosition = new Vector2(0, 60);
        wakeUp.obj = game;

        var controller = game.AddComponent<GameController>();
        var grid = Child(game, "Grid").AddComponent<HexGrid>();
        var visuals = Child(game, "Visuals").AddComponent<Visuals>();
        controller.loadGame = true;
        controller.grid = grid;
        controller.connectorPrefab = connector;
        controller.tutorialDisplay = tutorial;
        controller.lineConnectorMaterial = new Material();
        // Eight values from 0 to 22, and the gaps between them run 1, 1, 2, 3, 4, 5, 6.
        controller.scoreSheet = new[] { 0, 1, 2, 4, 7, 11, 16, 22 };
        controller.credits = Child(Child(game, "Credits"), "Text").AddComponent<TextMesh>();
        controller.creditsTitle = Child(game, "CreditsTitle").AddComponent<SpriteRenderer>();
        controller.levelName = Child(game, "LevelName").AddComponent<TextMeshPro>();
        controller.statsDisplay = Child(game, "Stats").AddComponent<TextMeshPro>();
        controller.victoryPage = Child(game, "VictoryPage");
        controller.victoryPageHiddenVector = new Vector3(0, 80, 0);
        // The victory page starts at its hidden offset, 80 units up.
        controller.victoryPage.transform.localPosition = controller.victoryPageHiddenVector;

        grid.width = 6;
        grid.height = 6;
        grid.hex = hexPrefab;
        grid.shapePercent = 0.3f;
        // Nine levels, level0 to level8, read from Data/Levels; each TextAsset is named after its
        // file.
        grid.levels = Enumerable.Range(0, 9).Select(i => Level("level" + i)).ToList();
        grid.levelNames = File.ReadAllLines(Path.Combine(DataPath, "Levels", "names.txt")).ToList();
        // Three level-select pages: firstLevelPerPage has one entry per page and exitLevelperPage
        // has two.
        grid.levelSelectScreens = new List<TextAsset> { Level("page0"), Level("page1"), Level("page2") };
        grid.exitLevelperPage = new List<int> { 4, 8 };
        grid.firstLevelPerPage = new List<int> { 1, 5, 9 };
        grid.gameModeSelect = Level("mode");
        grid.levelToEdit = Level("editor");

        visuals.palettes = palettes;
        // Only the first palette starts unlocked: with three palettes this gives [true, false,
        // false].
        visuals.palettesUnlocked = palettes.Select((p, i) => i == 0).ToList();
        visuals.whenUnlock = new List<int> { 50 };
        visuals.hexWidth = 0.5f;
        visuals.shapeWidth = 0.3f;
        visuals.connectorWidth = 0.25f;
        visuals.paletteButtonPrefab = swatch;

        // Button places the mute control at local (-20, 48) with a clickable collider.
        var audio = Button(game, "Mute", new Vector3(-20, 48)).AddComponent<AudioManager>();
        var pack = ScriptableObject.CreateInstance<SoundPack>();
        pack.SFX_LineDragged = Clip("SFX_LineDragged");
        pack.SFX_LineFinished = Clip("SFX_LineFinished");
        pack.SFX_LineClicked = Clip("SFX_LineClicked");
        pack.SFX_Error = Clip("SFX_Error");
        pack.SFX_LevelOver = Clip("SFX_LevelOver");
        pack.SFX_LevelStarted = Clip("SFX_LevelStarted");
        audio.soundPacks = new[] { pack };
        audio.audioPrefab = audioPrefab;
        audio.sprites = new[] { new Sprite(), new Sprite() };
        audio.baseVolume = 1;

        var menu = Child(game, "MenuButton");
        menu.AddComponent<MenuButton>().spriteRenderer = menu.AddComponent<SpriteRenderer>();
        Drawn(game, "UndoButton", 3).AddComponent<UndoButton>().size = 1;
        var previous = Child(game, "PreviousLevelButton").AddComponent<PreviousLevelButton>();
        previous.size = 1;
        // Two two-point lines that Drawn lays at (1,0) and (-1,0); PreviousLevelButton eases them
        // toward the corners given next.
        previous.lines = new List<LineRenderer> { Drawn(previous.gameObject, "Line1", 2).GetComponent<LineRenderer>(), Drawn(previous.gameObject, "Line2", 2).GetComponent<LineRenderer>() };
        previous.xCorners = new[] { new Vector2(-1, -1), new Vector2(1, 1), new Vector2(-1, 1), new Vector2(1, -1) };
        previous.checkCorners = new[] { new Vector2(-1, 0), new Vector2(-0.3f, -0.8f), new Vector2(-0.3f, -0.8f), new Vector2(1, 1) };
        // A three-point shape, like the undo one; UndoButton copies its points in Start before
        // computing its own corners.
        Drawn(game, "PreviousLevelSelectPage", 3).AddComponent<PreviousLevelSelectPage>().size = 1;
        var next = Drawn(game, "NextLevelButton", 3).AddComponent<NextLevelButton>();
        next.size = 1;
        next.smallSize = 0.5f;
        next.bigWidth = 0.6f;
        next.smallWidth = 0.3f;
        next.lilBackground = Child(next.gameObject, "Background");
        next.lilBackground.AddComponent<SpriteRenderer>();
        var newGame = Child(game, "NewGameButton");
        newGame.AddComponent<NewGameButton>();
        // Point 0 keeps (1,0) from Drawn; only the second end moves, to (1,1) here and to (1,-1)
        // below.
        Drawn(newGame, "Line1", 2).GetComponent<LineRenderer>().SetPosition(1, new Vector3(1, 1));
        Drawn(newGame, "Line2", 2).GetComponent<LineRenderer>().SetPosition(1, new Vector3(1, -1));
        Drawn(game, "DebugSkipButton", 3).AddComponent<DebugSkipButton>().size = 1;
        var assist = Button(game, "AssistMode", new Vector3(27, -8)).AddComponent<AssistMode>();
        assist.questionMark = Child(assist.gameObject, "QuestionMark").AddComponent<SpriteRenderer>();
        assist.quota = Child(assist.gameObject, "Quota").AddComponent<TextMesh>();
        // Vector3.zero puts the haptics control at the Game root's origin.
        var haptics = Button(game, "HapticsButton", Vector3.zero).AddComponent<HapticsButton>();
        haptics.spriteRenderer = haptics.GetComponent<SpriteRenderer>();
        haptics.sprites = new[] { new Sprite(), new Sprite() };
        var score = Drawn(game, "ScoreDisplay", 2).AddComponent<ScoreDisplay>();
        // Three bar lines under the score display, named Bar0 to Bar2.
        for (int i = 0; i < 3; i++) Drawn(score.gameObject, "Bar" + i, 2);
        score.scoreText = Child(score.gameObject, "ScoreText").AddComponent<TextMesh>();
        controller.actualScoreDisplay = score;
        var store = Button(game, "Store", new Vector3(0, 45));
        store.AddComponent<mouseScript2>().spriteRenderer = store.GetComponent<SpriteRenderer>();
        var links = Button(game, "Links", new Vector3(20, 45)).AddComponent<SoldaRioLinks>();
        links.spriteRenderer = links.GetComponent<SpriteRenderer>();
        links.sprites = new[] { new Sprite(), new Sprite() };
        links.text = Child(links.gameObject, "Text").AddComponent<TextMesh>();
        var mouse = Child(game, "MouseHint").AddComponent<mouseScript>();
        mouse.gameObject.AddComponent<SpriteRenderer>();
        mouse.subMouse = Child(mouse.gameObject, "SubMouse");
        mouse.subMouse.AddComponent<SpriteRenderer>();
        tutorial.mouse = mouse;

        // Activated last, once every field is set: first the camera, then Intro.
        camera.gameObject.SetActive(true);
        intro.SetActive(true);
    }

    static GameObject Root(string name)
    {
        var go = new GameObject(name);
        // Every top-level object starts inactive.
        go.SetActive(false);
        return go;
    }

    static GameObject Child(GameObject parent, string name)
    {
        var go = new GameObject(name);
        // Children stay active themselves and are held inactive only through their root; each one
        // starts at its parent's origin.
        go.transform.parent = parent.transform;
        go.transform.localPosition = Vector3.zero;
        return go;
    }

    /// <summary>A child with a LineRenderer of count points laid on a unit circle.</summary>
    static GameObject Drawn(GameObject parent, string name, int count)
    {
        var line = Child(parent, name).AddComponent<LineRenderer>();
        line.positionCount = count;
        for (int i = 0; i < count; i++)
            line.SetPosition(i, new Vector3(Mathf.Cos(i * 2 * Mathf.PI / count), Mathf.Sin(i * 2 * Mathf.PI / count)));
        return line.gameObject;
    }

    /// <summary>A child that takes clicks: sprite and circle collider.</summary>
    static GameObject Button(GameObject parent, string name, Vector3 position)
    {
        var go = Child(parent, name);
        go.transform.localPosition = position;
        go.AddComponent<SpriteRenderer>();
        // Clicks land within 1.5 world units of the button's position.
        go.AddComponent<CircleCollider2D>().radius = 1.5f;
        return go;
    }

    /// <summary>
    /// Reads Data/Levels/name.txt whole; a missing file throws before anything is activated.
    /// </summary>
    static TextAsset Level(string name) =>
        new TextAsset(File.ReadAllText(Path.Combine(DataPath, "Levels", name + ".txt"))) { name = name };

    /// <summary>
    /// Holds only a name, with no audio loaded; AudioSource.PlayOneShot writes this name as a sound
    /// line.
    /// </summary>
    static AudioClip Clip(string name) => new AudioClip { name = name };

    /// <summary>One palette a line: name, then background, tile, shape, selected, connector, filled and win colours.</summary>
    static List<Palette> Palettes()
    {
        var list = new List<Palette>();
        // Lines starting with # are skipped.
        foreach (var line in File.ReadAllLines(Path.Combine(DataPath, "palettes.txt")).Where(l => !l.StartsWith("#")))
        {
            var f = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            var p = ScriptableObject.CreateInstance<Palette>();
            p.objectName = p.name = f[0];
            // Each colour is six hex digits in RRGGBB order with no prefix, and each pair is
            // divided by 255, so ff8000 gives (1, 0.502, 0). A line needs a name and at least
            // seven colours, and any extra colours are ignored.
            var c = f.Skip(1).Select(h => new Color(Convert.ToInt32(h[..2], 16) / 255f, Convert.ToInt32(h[2..4], 16) / 255f, Convert.ToInt32(h[4..], 16) / 255f)).ToArray();
            (p.backgroundColor, p.tileColor, p.shapeColor, p.selectedColor, p.connectorColor, p.filledColor, p.winColor) = (c[0], c[1], c[2], c[3], c[4], c[5], c[6]);
            list.Add(p);
        }
        return list;
    }
}
