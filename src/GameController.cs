/*
 * Runs a hexagonal puzzle in which the player drags shapes from hex to hex. Each move costs the
 * shape one side, and a level is won once every shape is down to one side. Update drives each
 * frame: it eases the camera and menus, replays saved moves, autosaves, counts the score up and
 * reads mouse input. While a shape is held, CheckCouldGo fills couldGo and scoreFromMove for its
 * six neighbours, and NewDrop moves it forward (recording a Move and extending its connector) or
 * steps it back. Menu and level flow set gameMode, inLevelSelect and grid.finishDirection, then
 * call Restart. Progress lives in levelSaves, keyed by level number with -1 for an endless run,
 * and is written through SaveSystem.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


public class GameController : MonoBehaviour
{
    public GameMode gameMode;
    public bool loadGame;

    public HexGrid grid;
    public bool selectedAnything;
    public Shape selectedShape;
    [HideInInspector]
    public List<Hex> hexes;
    public List<Shape> shapes;
    public GameObject connectorPrefab;
    public Hex lastHexChecked;

    public bool won;
    public int[] scoreSheet = new int[6];
    public int score;

    /// <summary>
    /// One flag per hex edge 0..5 of the held shape's hex. CheckCouldGo sets it, and it is reset to
    /// all false when the shape is released.
    /// </summary>
    public bool[] couldGo = new bool[6];

    public int addScore;
    public bool clearing;
    public bool nextLevel;
    public bool clearNextLevel;
    int lastHexCount;

    /// <summary>
    /// When a history replay ends with clearNextLevel set, Update destroys the first and last
    /// entries, so the list must then hold at least one hex.
    /// </summary>
    public List<Hex> scoredHexes;
    public Camera camera;

    public bool showScore;

    /// <summary>
    /// Per-edge score for moving the held shape that way, normalised by CheckCouldGo into the range
    /// 1 to 4/3.
    /// </summary>
    public float[] scoreFromMove = new float[6];

    /// <summary>
    /// Moves in the order made, newest last; Undo pops from the end and the autosave watches its
    /// count.
    /// </summary>
    public List<Move> pastMoves;

    /// <summary>
    /// Steps through pastMoves from historyIndex, one move every 0.2 seconds.
    /// </summary>
    public bool playThrough;
    int historyIndex;
    float lastStep;

    public List<Hex> usedHexes;

    public ScoreDisplay actualScoreDisplay;
    [HideInInspector]
    public bool loadMoves;

    float saveTimer;
    /// <summary>
    /// Starts at -1, which pastMoves.Count can never equal, so the first autosave check always
    /// writes a save.
    /// </summary>
    int lastSaveMoveCount;

    /// <summary>
    /// Selects the camera target in Update: grid.menuVector when on, the origin when off.
    /// </summary>
    public bool menuOn;
    public bool menuMoving;
    public GameObject hookCirclePrefab;

    public int level;

    /// <summary>
    /// winnedLerp rises by this much per second once all shapes are placed; at 0.5 the connectors
    /// take two seconds to fill.
    /// </summary>
    public float winFillSpeed = 0.5f;
    /// <summary>
    /// Sum of hex.GetScore over all hexes, rebuilt each frame only while no score count-up is
    /// pending.
    /// </summary>
    public float potentialScore;

    public bool veryFirstLevel;

    public TutorialDisplay tutorialDisplay;

    public bool waitingOnScore;

    public TextMesh credits;
    public SpriteRenderer creditsTitle;

    /// <summary>
    /// Saved progress per level number; key -1 holds the running endless game.
    /// </summary>
    public Dictionary<int, LevelData> levelSaves;

    public bool assistMode;

    public float wallSize = 2;

    public TextMeshPro levelName;
    public bool inLevelSelect;

    public float shortenPercent = 0.05f;
    /// <summary>
    /// Used by SwitchGameMode to open level select on the page containing this level.
    /// </summary>
    public int mostRecentLevel;

    public float interiorSize = 0.6f;

    public float shortPercentForWallMiddle = 0.3f;
    public bool paused = false;

    public Material lineConnectorMaterial;

    /// <summary>
    /// Fill amount 0..1 passed to each connector's "_FillPercent"; reaching 1 with all shapes
    /// placed marks the level won.
    /// </summary>
    public float winnedLerp;
    public GameObject victoryPage;
    public Vector3 victoryPageHiddenVector;

    public TextMeshPro statsDisplay;

    public float timePlayed;

    public int timesMoved;
    public int errorsMade;

    /// <summary>
    /// Services are registered before the grid is set up, so code reached from the grid can already
    /// find the controller, visuals and audio.
    /// </summary>
    void Awake()
    {
        veryFirstLevel = true;
        loadMoves = false;

        lastSaveMoveCount = -1;
        Services.GameController = this;
        camera = Camera.main;
        hexes = new List<Hex>();
        shapes = new List<Shape>();
        scoredHexes = new List<Hex>();
        pastMoves = new List<Move>();
        usedHexes = new List<Hex>();
        Services.Visuals = GetComponentInChildren<Visuals>();
        Services.AudioManager = GetComponentInChildren<AudioManager>();

        levelSaves = new Dictionary<int, LevelData>();

        grid.Awaken();
        grid.Initialize();
        // SaveSystem.LoadGame is only tried when loadGame is set; if it is not tried or returns
        // false, a fresh grid is built.
        if (!(loadGame && SaveSystem.LoadGame()))
        {
            grid.MakeGrid();
        }

        // Checked after a possible load, so a restored level number decides whether this is the
        // very first level.
        if (level == 0)
        {
            veryFirstLevel = true;
        }
        else
        {
            veryFirstLevel = false;
        }

        Services.AudioManager.Initialize();
        Services.Visuals.Initialize();
        camera.backgroundColor = Services.Visuals.backgroundColor;
        HapticFeedbackIOS.InitSelectionFeedback();
        HapticFeedbackIOS.InitImpactFeedback(HapticFeedbackIOSStyle.FeedbackStyleLight);
        HapticFeedbackIOS.InitImpactFeedback(HapticFeedbackIOSStyle.FeedbackStyleMedium);
        HapticFeedbackIOS.InitImpactFeedback(HapticFeedbackIOSStyle.FeedbackStyleHeavy);
        HapticFeedbackIOS.InitNotificationFeedback();
        Services.Haptics = new Haptics();

        // The tutorial is shown on level 0 or while palette 2 is still locked; the prefab
        // reference is replaced by the new instance.
        bool shouldTutorial = veryFirstLevel || !Services.Visuals.palettesUnlocked[2];
        if (shouldTutorial)
        {
            tutorialDisplay = Instantiate(tutorialDisplay, transform);
        }
        // Places the credits on the side opposite the menu offset, shifted half a hex step left
        // and up, then moved along with the grid.
        credits.transform.parent.position = -Services.GameController.grid.menuVector + new Vector3(-0.5f * Services.GameController.grid.horizontalDistance, Services.GameController.grid.verticalDistance * 0.5f);
        credits.transform.parent.position += Services.GameController.grid.transform.position;
    }

    /// <summary>
    /// Copies pastMoves, as MoveData, into the level's entry in levelSaves, creating the entry if
    /// needed.
    /// </summary>
    public void SaveLevelData()
    {
        // Skipped while saved moves are still being replayed, so a half-replayed list never
        // overwrites the stored one, and also in level select.
        if (!grid.movesLoaded) return;
        if (inLevelSelect) return;
        if (levelSaves.ContainsKey(level))
        {
            // This only ever sets won to true; LevelFinished is where it is overwritten both ways.
            if (won)
            {
                levelSaves[level].won = true;
            }
            // The stored list is rebuilt from scratch on each call, so undone moves disappear from
            // the save.
            levelSaves[level].moves.Clear();
            for (int i = 0; i < pastMoves.Count; i++)
            {
                levelSaves[level].moves.Add(new MoveData(Services.GameController.pastMoves[i]));
            }
        }
        else
        {
            // A new entry keeps the default won value, even if the level is won at this point.
            LevelData data = new LevelData();
            data.level = level;
            data.moves = new List<MoveData>();
            for (int i = 0; i < pastMoves.Count; i++)
            {
                data.moves.Add(new MoveData(Services.GameController.pastMoves[i]));
            }
            levelSaves.Add(data.level, data);
        }
    }

    /// <summary>
    /// Opens a level from level select: the grid slides up, and Restart runs before SaveGame so the
    /// save already holds the new level.
    /// </summary>
    public void GoToLevel(int level)
    {
        mostRecentLevel = level;
        grid.finishDirection = Vector2.up;
        inLevelSelect = false;
        this.level = level;
        Restart();
        SaveSystem.SaveGame();
    }

    public void NextLevelSelectPage()
    {
        // Moves to the next page of level select and slides the grid right. LastLevelSelectPage
        // does the reverse and clamps the page at 0.
        grid.currentLevelSelect++;
        grid.finishDirection = Vector2.right;
        Restart();
    }

    public void LastLevelSelectPage()
    {
        grid.currentLevelSelect--;
        if (grid.currentLevelSelect < 0) grid.currentLevelSelect = 0;
        grid.finishDirection = Vector2.left;
        Restart();
    }

    /// <summary>
    /// Back navigation. In Levels mode progress is saved first; on page 0 of level select it
    /// returns to mode select, on later pages it goes one page left, and inside a level it goes to
    /// level select. GameModeSelect has no case, so there it only saves and restarts.
    /// </summary>
    public void PressedPreviousButton()
    {
        switch (gameMode)
        {
            case GameMode.Levels:
                SaveLevelData();
                if (inLevelSelect)
                {
                    if (grid.currentLevelSelect == 0)
                    {
                        inLevelSelect = false;
                        gameMode = GameMode.GameModeSelect;
                        grid.finishDirection = Vector2.down;
                    }
                    else
                    {
                        grid.currentLevelSelect--;
                        grid.finishDirection = Vector2.left;
                    }
                }
                else
                {
                    inLevelSelect = true;
                    grid.finishDirection = Vector2.down;
                }
                break;
            case GameMode.LevelEditor:
                inLevelSelect = false;
                grid.editMode = false;
                gameMode = GameMode.GameModeSelect;
                grid.finishDirection = Vector2.down;
                break;
            case GameMode.Endless:
                gameMode = GameMode.GameModeSelect;
                grid.finishDirection = Vector2.down;
                break;
        }
        SaveSystem.SaveGame();
        Restart();
    }

    /// <summary>
    /// Called right after Update has set gameMode from a shape tap; it prepares the chosen mode and
    /// slides the grid up.
    /// </summary>
    public void SwitchGameMode()
    {
        switch (gameMode)
        {
            case GameMode.Levels:
                inLevelSelect = true;

                // With no saved levels, play starts directly at level 1 instead of showing level
                // select.
                if (levelSaves.Count == 0)
                {
                    level = 1;
                    inLevelSelect = false;
                }
                else
                {
                    grid.currentLevelSelect = 0;

                    //finding the most recent level
                    for (int i = 1; i < grid.firstLevelPerPage.Count; i++)   //it cant be less than 1
                    {
                        if (mostRecentLevel >= grid.firstLevelPerPage[i])
                        {
                            grid.currentLevelSelect++;
                        }
                    }
                }

                break;
            case GameMode.Endless:
                // An endless run keeps its state under key -1; an existing entry is kept so a run
                // can continue.
                if (!levelSaves.ContainsKey(-1))
                {
                    LevelData data = new LevelData();
                    data.level = -1;
                    levelSaves.Add(data.level, data);
                }
                break;
            case GameMode.LevelEditor:
                gameMode = GameMode.LevelEditor;
                grid.editMode = true;
                break;
        }
        grid.finishDirection = Vector2.up;
        Restart();
    }

    /// <summary>
    /// Ends the current board. Endless without a win, the level editor and level select each return
    /// to a menu early. Otherwise the pending potentialScore is added and, in Levels mode, saves
    /// and palette unlocks are updated before the return to level select.
    /// </summary>
    public void LevelFinished()
    {
        assistMode = false;
        if (Services.GameController.gameMode == GameMode.Endless && !won)
        {
            SaveSystem.SaveGame();
            gameMode = GameMode.GameModeSelect;
            grid.finishDirection = Vector2.down;
            Restart();
            return;
        }

        if (gameMode == GameMode.LevelEditor)
        {
            PressedPreviousButton();
            return;
        }

        if (inLevelSelect)
        {
            inLevelSelect = false;
            gameMode = GameMode.GameModeSelect;
            grid.finishDirection = Vector2.down;
            Restart();
            return;
        }

        score += (int)potentialScore;

        if (Services.GameController.gameMode == GameMode.Levels)
        {
            SaveLevelData();

            // Overwritten both ways here, unlike in SaveLevelData.
            levelSaves[level].won = Services.GameController.won;

            if (Services.GameController.won)
            {
                //Unlocking the next palette
                if (grid.exitLevelperPage[grid.currentLevelSelect] == level && !grid.pageUnlocked[grid.currentLevelSelect + 1])
                {
                    grid.pageUnlocked[grid.currentLevelSelect + 1] = true;

                    //Unlocking the paletts
                    if (grid.currentLevelSelect + 1 != grid.levelSelectScreens.Count - 1)
                    {
                        tutorialDisplay.tryTeachPalettes = true;


                        int paletteIndex = (grid.currentLevelSelect + 1) * 2;
                        if (!Services.Visuals.palettesUnlocked[paletteIndex]) Services.Visuals.which = paletteIndex;
                        Services.Visuals.palettesUnlocked[paletteIndex] = true;
                    }

                }

                //Unlocking another palette if all the levels in the row are complete
                int startingLevel = grid.firstLevelPerPage[grid.currentLevelSelect];
                int endingLevel = grid.firstLevelPerPage[grid.currentLevelSelect + 1] - 1;

                // True when a level on the page is still unfinished. The odd palette for the page
                // unlocks only when it stays false.
                bool pageUnfinished = false;
                for (int i = startingLevel; i <= endingLevel; i++)
                {
                    if (!levelSaves.ContainsKey(i) || !levelSaves[i].won)
                    {
                        pageUnfinished = true;
                        break;
                    }
                }

                if (!pageUnfinished)
                {
                    // A fully won page unlocks an odd palette, page * 2 + 1, so page 1 unlocks
                    // palette 3.
                    int paletteIndex = grid.currentLevelSelect * 2 + 1;
                    if (!Services.Visuals.palettesUnlocked[paletteIndex]) Services.Visuals.which = paletteIndex;
                    Services.Visuals.palettesUnlocked[paletteIndex] = true;
                }
            }

            inLevelSelect = true;
            grid.finishDirection = Vector2.down;
        }

        SaveSystem.SaveGame();
        // The endless entry is removed only after the save is written.
        if (Services.GameController.gameMode == GameMode.Endless) levelSaves.Remove(-1);
        Restart();
        grid.specialTutorial = "";
    }

    /// <summary>
    /// Saves progress on the current level, then loads the one before it.
    /// </summary>
    public void GoBackLevel()
    {
        SaveLevelData();

        level--;
        SaveSystem.SaveGame();
        Restart();
    }

    /// <summary>
    /// Sends each current hex off opposite to finishDirection and asks the grid for a new board.
    /// The loop runs before the lists are cleared because it needs the old hexes.
    /// </summary>
    public void Restart()
    {
        for (int i = 0; i < hexes.Count; i++)
        {
            hexes[i].finished = true;
            // A direction of (1, 0) gives (-40, 0), which is then doubled to (-80, 0); vertical
            // directions have x = 0 and stay at 40.
            hexes[i].finishDirection = grid.finishDirection * -1 * 40;
            if (Mathf.Abs(hexes[i].finishDirection.x) > 1) hexes[i].finishDirection *= 2;
        }
        // Resets the camera-follow offset that Update eases toward the menu position.
        transform.position = Vector3.zero;
        pastMoves.Clear();
        shapes.Clear();
        hexes.Clear();
        nextLevel = true;
        grid.MakeGrid();
    }

    /// <summary>
    /// Reverts the newest move in pastMoves; with no moves it does nothing.
    /// </summary>
    public void Undo()
    {
        if (pastMoves.Count >= 1)
        {
            Move latestMove = pastMoves[pastMoves.Count - 1];
            pastMoves.Remove(latestMove);
            latestMove.Undo();
        }
    }

    /// <summary>
    /// Level editor clicks. Hex edges are tested before whole hexes, so a click near a border
    /// toggles a wall rather than changing a shape.
    /// </summary>
    void LevelDesign()
    {
        if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1))
        {
            Vector3 clickPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            //test if it clicked the edge of a hex
            foreach (Hex hex in hexes)
            {
                if (!hex.inactive)
                {
                    int edge = hex.CheckClickWalls(clickPosition);

                    if (edge != -1)
                    {
                        // A click on an edge facing an inactive neighbour does nothing.
                        if (hex.neighbors[edge] != null && hex.neighbors[edge].inactive)
                        {
                            return;
                        }

                        //toggle walls
                        if (hex.edgeTypes[edge] == Edge.Wall)
                        {
                            hex.edgeTypes[edge] = Edge.Normal;
                            hex.filled[edge] = -2;
                        }
                        else
                        {
                            hex.edgeTypes[edge] = Edge.Wall;
                            hex.filled[edge] = -1;
                        }

                        if (hex.neighbors[edge] != null)
                        {
                            int oppositeEdge = (edge + 3) % 6;
                            hex.neighbors[edge].edgeTypes[oppositeEdge] = hex.edgeTypes[edge];
                            hex.neighbors[edge].filled[oppositeEdge] = hex.filled[edge];
                        }

                        return;
                    }
                }

            }

            //test if it clicked on a hex
            Hex clickHex = null;
            foreach (Hex hex in hexes)
            {
                if (hex.InBounds(clickPosition))
                {
                    clickHex = hex;
                    break;
                }
            }

            if (clickHex == null)
            {
                return;
            }

            if (Input.GetMouseButtonDown(0))
            {
                // A left click first reactivates an inactive hex and turns all six of its edges
                // back on.
                if (clickHex.inactive)
                {
                    clickHex.inactive = false;
                    for (int i = 0; i < 6; i++)
                    {
                        clickHex.edges[i].enabled = true;
                    }
                    return;
                }

                // Otherwise it adds a side to the spawn shape, up to 8, or creates a one-sided
                // shape.
                if (clickHex.spawnShape != null)
                {
                    if (clickHex.spawnShape.originalSides == 8)
                    {
                        return;
                    }
                    clickHex.spawnShape.originalSides++;
                    clickHex.spawnShape.sides++;
                    clickHex.spawnShape.SetUpShape();
                }
                else
                {
                    clickHex.MakeShape(1, ShapeType.Normal);
                }
            }
            else if (Input.GetMouseButtonDown(1))
            {
                if (clickHex.inactive)
                {
                    return;
                }

                if (clickHex.spawnShape != null)
                {
                    // A right click only changes a shape that has not moved, where sides still
                    // equals originalSides.
                    if (clickHex.spawnShape.sides != clickHex.spawnShape.originalSides)
                    {
                        return;
                    }

                    // Shrinking past one side removes the shape and frees the centre slot
                    // filled[6].
                    if (clickHex.spawnShape.originalSides == 1)
                    {
                        Destroy(clickHex.spawnShape.gameObject);
                        shapes.Remove(clickHex.spawnShape);
                        clickHex.spawnShape = null;
                        clickHex.filled[6] = -2;
                        return;
                    }

                    clickHex.spawnShape.originalSides--;
                    clickHex.spawnShape.sides--;
                    clickHex.spawnShape.SetUpShape();
                }
                else
                {
                    // A right click on an empty active hex deactivates it.
                    clickHex.inactive = true;
                }
            }
        }
    }

    void OnApplicationFocus(bool hasFocus)
    {
        paused = !hasFocus;
    }

    void Update()
    {
        timePlayed += Time.deltaTime;
        if (gameMode == GameMode.Levels && inLevelSelect && grid.currentLevelSelect == grid.levelSelectScreens.Count - 1)
        {
            // Moves the victory page 10% of the remaining distance each frame, toward the origin
            // on the last level-select page and toward its hidden spot elsewhere.
            victoryPage.transform.localPosition += (Vector3.zero - victoryPage.transform.localPosition) * 0.1f;
        }
        else
        {
            victoryPage.transform.localPosition += (victoryPageHiddenVector - victoryPage.transform.localPosition) * 0.1f;
        }

        // Hours, Minutes and Seconds are TimeSpan components, so 3725 seconds shows as 01:02:05
        // and whole days are not shown.
        TimeSpan t = TimeSpan.FromSeconds(timePlayed);
        string answer = string.Format("{0:D2}:{1:D2}:{2:D2}",
                        t.Hours,
                        t.Minutes,
                        t.Seconds);

        statsDisplay.text = "time\n" + answer + "\nmoves\n" + timesMoved.ToString("n0") + "\nerrors\n" + errorsMade.ToString("n0");

        // Cleared every frame, so paused only stays true between a focus loss and the next Update.
        paused = false;

        //replaying the saved moves of the level
        if (gameMode == GameMode.Levels && !grid.movesLoaded && hexes[0].inPlace && Time.time > grid.lastMoveTime)
        {
            grid.lastMoveTime = Time.time + 0.2f;
            LevelData data = Services.GameController.levelSaves[Services.GameController.level];
            if (grid.currentMoveForLoading >= data.moves.Count)
            {
                grid.movesLoaded = true;
                return;
            }
            Move move = data.moves[grid.currentMoveForLoading].toMove();
            pastMoves.Add(move);
            move.Do();
            grid.currentMoveForLoading++;
            // Also set right after the last move, so input unlocks without waiting another 0.2
            // seconds.
            if (grid.currentMoveForLoading >= data.moves.Count) grid.movesLoaded = true;
        }
        if (gameMode != GameMode.Levels) inLevelSelect = false;

        if (Input.GetKeyDown(KeyCode.E))
        {
            foreach (int i in levelSaves.Keys)
            {
                UnityEngine.Debug.Log(i);
            }
        }

        levelName.color = Services.Visuals.shapeColor;

        if (gameMode == GameMode.Levels && !inLevelSelect)
        {
            // levelNames is indexed directly by level number.
            levelName.text = grid.levelNames[level];
        }
        else
        {
            levelName.text = "";
        }

        //Exit game
        if (Input.GetKeyDown(KeyCode.Escape))
            Application.Quit();

        credits.color = Services.Visuals.LerpColor(credits.color, Services.Visuals.shapeColor);
        creditsTitle.color = Services.Visuals.LerpColor(creditsTitle.color, Services.Visuals.shapeColor);
        // Scales the credits with grid.size: a size of 2.47 gives 0.25.
        float scaleSize = 0.25f * (Services.GameController.grid.size / 2.47f);
        credits.transform.parent.localScale = Vector3.one * scaleSize;


        //moving the camera for the menu
        Vector3 target = menuOn ? grid.menuVector : Vector3.zero;
        // Scaled by frame time, so at about 60 fps (0.016 s) the camera covers 10% of the gap per
        // frame and at 30 fps about 20%.
        transform.position += (target - transform.position) * 0.1f * (Time.deltaTime / 0.016f);

        // Counts as moving until within 0.2 units of the target.
        menuMoving = Vector3.Distance(transform.position, target) > 0.2f;

        //auto save
        if (Time.time >= saveTimer)
        {
            if (pastMoves.Count != lastSaveMoveCount)
            {
                if (Services.GameController.gameMode == GameMode.Levels && !inLevelSelect) SaveLevelData();
                SaveSystem.SaveGame();
            }
            lastSaveMoveCount = pastMoves.Count;
            saveTimer = Time.time + 1;
        }

        //replay history
        if (playThrough && Time.time >= lastStep + 0.2f)
        {
            lastStep = Time.time;
            if (historyIndex >= pastMoves.Count)
            {
                playThrough = false;
                if (clearNextLevel)
                {
                    scoredHexes[0].Destroy();
                    scoredHexes[scoredHexes.Count - 1].Destroy();
                }
                return;
            }
            pastMoves[historyIndex].Do();
            historyIndex++;
        }
        else
        {   
            //increasing rank
            if (Services.Visuals.armorProgression && score >= Services.Visuals.whenUnlock[0] * (Services.Visuals.rank + 1))
            {
                Services.Visuals.rank++;
                Services.Visuals.which++;
                if (Services.Visuals.which >= Services.Visuals.palettes.Count) Services.Visuals.which = 0;
                actualScoreDisplay.levelUp = true;
                actualScoreDisplay.score = score;
                score = 0;
                SaveSystem.SaveGame();
            }

            camera.backgroundColor = Services.Visuals.LerpColor(camera.backgroundColor, Services.Visuals.backgroundColor);

            //increment levels if needed for tutorial
            if (Services.GameController.level >= 0 && Services.GameController.level < 5)
            {
                if (addScore > 0 && waitingOnScore)
                {
                    waitingOnScore = false;
                    clearing = false;
                    level++;
                    Restart();
                    SaveSystem.SaveGame();
                }
                addScore = 0;
            }
            //show score counting up
            if (addScore > 0 && !actualScoreDisplay.levelUp)
            {
                // Adds the rounded-up tenth of what remains each frame: 25 pending gives 3, then
                // 22 gives 3, and so on until steps of 1 finish it.
                int pushup = Mathf.CeilToInt(0.1f * addScore);
                score += pushup;
                addScore -= pushup;
                potentialScore -= pushup;

                if (addScore <= 0)
                {
                    SaveSystem.SaveGame();
                    addScore = 0;
                    potentialScore = 0;

                    if (waitingOnScore)
                    {
                        waitingOnScore = false;
                        clearing = false;
                        level++;
                        Restart();
                        SaveSystem.SaveGame();
                    }

                }
            }

            // Input and win checks wait while the menu is open or saved moves are still replaying.
            if (menuOn)
            {
                return;
            }

            if (!grid.movesLoaded)
            {
                return;
            }

            if (gameMode == GameMode.LevelEditor) LevelDesign();

            if (!selectedAnything)
            {
                //selecting
                if (Input.GetMouseButtonDown(0))
                {
                    Vector3 clickPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);


                    //test if it clicked on a shape
                    foreach (Shape shape in shapes)
                    {
                        if (shape.InBounds(clickPosition))
                        {

                            bool changingGameMode = false;
                            switch (gameMode)
                            {
                                // In mode select a shape's original side count picks the mode: 1
                                // for Levels, 2 for Endless, 4 for the editor. Other shapes fall
                                // through to normal selection.
                                case GameMode.GameModeSelect:
                                    switch (shape.originalSides)
                                    {
                                        case 1:
                                            changingGameMode = true;
                                            gameMode = GameMode.Levels;
                                            break;

                                        case 2:
                                            changingGameMode = true;
                                            gameMode = GameMode.Endless;
                                            break;

                                        case 4:
                                            changingGameMode = true;
                                            gameMode = GameMode.LevelEditor;
                                            break;
                                    }
                                    break;
                            }

                            if (changingGameMode)
                            {
                                SwitchGameMode();
                                break;
                            }

                            if (inLevelSelect)
                            {
                                //determining if the level is unlocked yet
                                bool unlocked = grid.firstLevelPerPage.Contains(shape.hex.number) || levelSaves.ContainsKey(shape.hex.number);

                                // A neighbouring level hex (number other than -1) that has been
                                // won also unlocks it. If the grid is not in place when a level
                                // neighbour is met, the level counts as locked even if the first
                                // test passed.
                                for (int edge = 0; edge < shape.hex.neighbors.Length; edge++)
                                {
                                    if (shape.hex.neighbors[edge] != null && shape.hex.neighbors[edge].number != -1)
                                    {
                                        if (!hexes[0].inPlace)
                                        {
                                            unlocked = false;
                                            break;
                                        }
                                        if (levelSaves.ContainsKey(shape.hex.neighbors[edge].number) && levelSaves[shape.hex.neighbors[edge].number].won)
                                        {
                                            unlocked = true;
                                            break;
                                        }
                                    }
                                }

                                if (!unlocked)
                                {
                                    break;
                                }

                                GoToLevel(shape.hex.number);
                                Services.Haptics.Play(HapticType.Button);
                                break;
                            }

                            // Picks the shape up; from now on Update runs the drag branch each
                            // frame.
                            Services.Haptics.Play(HapticType.Button);
                            shape.Select();
                            selectedAnything = true;
                            selectedShape = shape;
                            Services.AudioManager.PlayWoosh(selectedShape.sides, selectedShape.originalSides, true);
                            break;
                        }
                    }
                }

                //resetting by right clicking
                if (Input.GetMouseButtonDown(1))
                {
                    Vector3 clickPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                    //test if it clicked on a shape
                    foreach (Shape shape in shapes)
                    {
                        // A right click resets only a shape that has already moved.
                        if (shape.InBounds(clickPosition) && shape.sides != shape.originalSides)
                        {
                            shape.Reset();
                            Services.Haptics.Play(HapticType.Button);
                            break;
                        }
                    }

                }
            }
            else
            {
                // Recomputes couldGo for the current hex before NewDrop reads it.
                CheckCouldGo();

                //try a drop
                int valueIfValidDrop = NewDrop();


                //check if you should undo the shape
                if (valueIfValidDrop == -1 && selectedShape.sides != 1)
                {
                    errorsMade++;
                    Services.Haptics.Play(HapticType.BadSwipe);
                }

                //something happened
                if (valueIfValidDrop == 1)
                {
                    timesMoved++;

                    // A shape that has just reached one side is finished, so it gets the success
                    // haptic.
                    if (selectedShape.sides == 1)
                    {
                        Services.Haptics.Play(HapticType.Success);
                        Services.AudioManager.PlayWoosh(1, selectedShape.originalSides);
                    }
                    else
                    {
                        Services.Haptics.Play(HapticType.GoodSwipe);
                        Services.AudioManager.PlayWoosh(selectedShape.sides, selectedShape.originalSides);
                    }
                }

                //check if the shape is too far away away
                Vector3 mousePosition = Services.GameController.camera.ScreenToWorldPoint(Input.mousePosition);
                mousePosition.z = 0;
                // The drag breaks when the cursor is more than 7 * (grid.size / 2.185) units from
                // the shape, which is 7 units at a size of 2.185.
                bool tooFarDrag = valueIfValidDrop != -1 && !Input.GetMouseButtonUp(0) && Vector3.Distance(mousePosition, selectedShape.transform.position) > 7 * (grid.size / 2.185f);


                if (valueIfValidDrop == -1 || Input.GetMouseButtonUp(0) || tooFarDrag)
                {
                    //not making it out of a hole
                    while (selectedShape.hex != selectedShape.originalHex && selectedShape.hex.edgeTypes[selectedShape.innerPoint] == Edge.Hole)
                    {
                        Undo();
                    }

                    selectedShape.UnSelect();
                    selectedAnything = false;
                    selectedShape = null;
                    couldGo = new bool[] { false, false, false, false, false, false };
                    // Cleared so the next drag can enter the same hex again.
                    lastHexChecked = null;
                }
            }

            // True only when shapes exist and every one of them is down to one side.
            bool allPlaced = shapes.Count > 0;

            //calculation score
            if (addScore <= 0)
            {
                potentialScore = 0;
                foreach (Hex hex in hexes)
                {
                    potentialScore += hex.GetScore();
                }
            }

            if (inLevelSelect || gameMode == GameMode.GameModeSelect) return;

            foreach (Shape shape in shapes)
            {
                if (shape.sides != 1) allPlaced = false;
            }

            // A level saved as won but no longer fully placed drains the connector fill back down
            // and clears won instead of resetting it at once.
            if (levelSaves.ContainsKey(level) && levelSaves[level].won && !allPlaced)
            {
                if (shapes.Count > 0 && !inLevelSelect)
                {
                    foreach (Shape shape in shapes)
                    {
                        shape.won = false;
                    }

                    won = false;

                    winnedLerp -= winFillSpeed * Time.deltaTime;
                    winnedLerp = Mathf.Clamp(winnedLerp, 0, 1);

                    foreach (Shape shape in shapes)
                    {
                        if (shape.originalSides == 1) continue;
                        if (!shape.hasConnector) continue;
                        shape.connector.line.material.SetFloat("_FillPercent", winnedLerp);

                    }
                }
                return;
            }

            // The fill rises while all shapes are placed. won becomes true below in the same frame
            // it reaches 1, so this block and PlayFinish run once per completion.
            if (!won && allPlaced)
            {
                if (shapes.Count > 0 && !inLevelSelect)
                {
                    foreach (Shape shape in shapes)
                    {
                        if (shape.originalSides == 1) continue;
                        shape.connector.line.material.SetFloat("_FillPercent", winnedLerp);
                    }

                    winnedLerp += winFillSpeed * Time.deltaTime;
                }
                if (winnedLerp >= 1)
                {
                    foreach (Shape shape in shapes)
                    {
                        shape.won = true;
                    }
                    Services.AudioManager.PlayFinish();


                }
            }

            if (allPlaced && winnedLerp >= 1)
            {
                // In Levels mode the moves are saved on every frame the level stays won.
                if (gameMode == GameMode.Levels) SaveLevelData();
                won = true;
            }
            else
            {
                won = false;
            }

            if (!allPlaced)
            {
                winnedLerp = 0;
            }
        }
    }

    /// <summary>
    /// For each edge i of the held shape's hex, decides whether the shape may move into that
    /// neighbour and predicts the score of doing so. innerPoint is the shape's edge in its hex, and
    /// 6 is the centre slot filled[6]. Values of -1 or more count as taken and -2 as free.
    /// </summary>
    void CheckCouldGo()
    {
        float highestScore = 0;

        Hex selectedHex = selectedShape.hex;
        for (int i = 0; i < 6; i++)
        {
            couldGo[i] = false;
            scoreFromMove[i] = 0;

            if (selectedHex.neighbors[i] == null)
            {
                continue;
            }

            int sameEdge = selectedHex.filled[i];
            // Edges that are already taken are skipped, except the shape's own inner edge; a shape
            // at the centre does not skip here.
            if (sameEdge >= -1 && i != selectedShape.innerPoint && selectedShape.innerPoint != 6)
            {
                continue;
            }

            Hex target = selectedHex.neighbors[i];

            int oppositeEdge = (i + 3) % 6;

            //prevent reseting
            if (selectedShape.hasConnector && selectedShape.connector.hexConnected[selectedShape.connector.hexConnected.Count - 2] == target)
            {
                couldGo[i] = true;
                continue;
            }

            if (selectedShape.sides == 1)
            {
                continue;
            }

            // The neighbour's facing edge must be free.
            if (target.filled[oppositeEdge] >= -1)
            {
                continue;
            }

            int edgeDifference = GetEdgeAngle(selectedShape.innerPoint, i);
            // A Wavy shape off the centre may only turn by exactly two edges.
            if (selectedShape is Wavy && selectedShape.innerPoint != 6 && Mathf.Abs(edgeDifference) != 2)
            {
                continue;
            }

            //Can't go in extreme wall angles
            int fromEdge = (i - selectedShape.innerPoint);
            if (fromEdge > 3) fromEdge -= 6;
            else if (fromEdge < -3) fromEdge += 6;
            if (selectedShape.innerPoint != 6 && Mathf.Abs(fromEdge) == 3)
            {
                if (selectedHex.filled[6] >= -1)
                {
                    continue;
                }
            }

            //Can't go in double walls
            if (selectedShape.innerPoint != 6 && Mathf.Abs(fromEdge) == 1 && selectedHex.hasBorderWall[selectedShape.innerPoint] && fromEdge == 1)
            {
                continue;
            }

            if (selectedShape.innerPoint != 6 && Mathf.Abs(fromEdge) == 1 && selectedHex.hasBorderWall[(selectedShape.innerPoint - 1 + 6) % 6] && fromEdge == -1)
            {
                continue;
            }

            if (i != selectedShape.innerPoint && selectedShape.innerPoint != 6)
            {
                //Can't curve around rounded corners
                bool failed = false;
                bool goSomewhere = false;
                // Walks upward from innerPoint + 1 for up to five edges until it reaches i,
                // testing each path already through this hex. f is the path's other end, gap its
                // signed span, and against innerPoint's offset from it. Reaching i succeeds only
                // if the centre is free.
                int from = (selectedShape.innerPoint + 1) % 6;
                for (int limit = 0; limit < 5; from++, from %= 6, limit++)
                {
                    if (from == i)
                    {
                        if (selectedShape.hex.filled[6] >= -1)
                        {
                            goSomewhere = false;
                        }
                        else
                        {
                            goSomewhere = true;
                        }
                        break;
                    }
                    if (selectedShape.hex.filled[from] <= -1) continue;
                    int f = selectedShape.hex.filled[from];
                    int gap = f - from;
                    if (gap > 3) gap -= 6;
                    if (gap < -3) gap += 6;
                    int against = selectedShape.innerPoint - from;
                    if (against > 3) against -= 6;
                    if (against < -3) against += 6;

                    // A path ending at the centre beside innerPoint blocks the edge on its far
                    // side.
                    if (f == 6)
                    {
                        if (against == 1)
                        {
                            //if can't go next to wall
                            if (i == (from - 1 + 6) % 6)
                            {
                                failed = true;
                                break;
                            }
                        }
                        else if (against == -1)
                        {
                            if (i == (from + 1 + 6) % 6)
                            {
                                failed = true;
                                break;
                            }
                        }
                        continue;
                    }


                    // A straight path (gap 3) blocks the way unless the turn is a single edge.
                    if (Mathf.Abs(gap) == 3 && Mathf.Abs(edgeDifference) != 1)
                    {
                        goSomewhere = false;
                        break;
                    }

                    // A path spanning two edges blocks its middle edge: from 1 with f 3 gives
                    // between 2, and from 5 with f 1 gives gap 2 and between 0. The move fails if
                    // i or innerPoint is that edge.
                    if (Mathf.Abs(gap) == 2)
                    {
                        float between = from + Mathf.Sign(gap);

                        while (between >= 6) between -= 6;
                        while (between < 0) between += 6;

                        if (i == between || selectedShape.innerPoint == between)
                        {
                            goSomewhere = false;
                            break;
                        }
                    }
                }

                if (failed)
                {
                    continue;
                }

                if (!goSomewhere)
                {
                    // If the upward walk found no way, the same tests run downward from innerPoint
                    // - 1. Here reaching i succeeds whether or not the centre is free, and a
                    // centre path beside i ends the search instead of setting failed.
                    from = selectedShape.innerPoint - 1;
                    while (from < 0) from += 6;
                    for (int limit = 0; limit < 5; from--, from = (from + 6) % 6, limit++)
                    {
                        if (from == i)
                        {
                            goSomewhere = true;
                            break;
                        }
                        if (selectedShape.hex.filled[from] <= -1) continue;
                        int f = selectedShape.hex.filled[from];
                        int gap = f - from;
                        if (gap > 3) gap -= 6;
                        if (gap < -3) gap += 6;
                        int against = selectedShape.innerPoint - from;
                        if (against > 3) against -= 6;
                        if (against < -3) against += 6;

                        if (f == 6)
                        {
                            if (against == 1)
                            {
                                //if can't go next to wall
                                if (i == (from - 1 + 6) % 6)
                                {
                                    goSomewhere = false;
                                    break;
                                }
                            }
                            else if (against == -1)
                            {
                                if (i == (from + 1) % 6)
                                {
                                    goSomewhere = false;
                                    break;
                                }
                            }
                            continue;
                        }


                        if (Mathf.Abs(gap) == 3 && Mathf.Abs(edgeDifference) != 1)
                        {
                            goSomewhere = false;
                            break;
                        }

                        if (Mathf.Abs(gap) == 2)
                        {
                            float between = from + Mathf.Sign(gap);

                            while (between >= 6) between -= 6;
                            while (between < 0) between += 6;

                            if (i == between || selectedShape.innerPoint == between)
                            {
                                goSomewhere = false;
                                break;
                            }
                        }
                    }

                }

                if (!goSomewhere)
                {
                    continue;
                }
            }

            //wedge shape can't go too close together
            if (selectedShape.innerPoint == 6)
            {
                bool failed = false;
                for (int from = 0; from < 6; from++)
                {
                    if (selectedShape.hex.filled[from] <= -1) continue;
                    int f = selectedShape.hex.filled[from];
                    int gap = f - from;
                    if (gap > 3) gap -= 6;
                    if (gap < -3) gap += 6;
                    if (Mathf.Abs(gap) == 2)
                    {
                        float between = from + Mathf.Sign(gap);

                        while (between >= 6) between -= 6;
                        while (between < 0) between += 6;

                        if (i == between)
                        {
                            failed = true;
                            break;
                        }
                    }
                }
                if (failed)
                {
                    continue;
                }
            }

            couldGo[i] = true;
            // The flag tells PredictScore whether this move would leave the shape at one side.
            scoreFromMove[i] = target.PredictScore(selectedShape.sides == 2);
            if (highestScore < scoreFromMove[i]) highestScore = scoreFromMove[i];
        }

        for (int i = 0; i < 6; i++)
        {
            // If no direction scored above zero, every score stays 0 and ends up 1. Otherwise each
            // score ends up in 1..4/3, so with a best of 10 a score of 5 becomes 5/10/3 + 1 = 1.1667.
            if (highestScore > 0) scoreFromMove[i] /= highestScore;
            scoreFromMove[i] /= 3;
            scoreFromMove[i]++;
        }
    }

    /// <summary>
    /// Moves the held shape toward the hex under the cursor. It returns 1 after a step forward or
    /// back, 0 when there is nothing new, and -1 when the target is off the grid, not adjacent or
    /// blocked.
    /// </summary>
    int NewDrop()
    {
        Vector3 mousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);

        //obtaining the hex the mouse is over
        Hex goTo = null;
        foreach (Hex hex in hexes)
        {
            if (hex.InBounds(mousePosition))
            {
                goTo = hex;
                break;
            }
        }
        if (goTo == null)
        {
            return -1;
        }
        else if (goTo == selectedShape.hex)
        {
            return 0;
        }
        else if (goTo == lastHexChecked)
        {
            return 0;
        }
        // Set before the checks below, so hovering over a rejected hex gives -1 only on the first
        // frame and 0 after that.
        lastHexChecked = goTo;

        int edge = -1;
        // Only direct neighbours count, so a cursor that jumps two hexes in one frame gives -1.
        for (int i = 0; i < 6; i++)
        {
            if (selectedShape.hex.neighbors[i] == goTo)
            {
                edge = i;
                break;
            }
        }

        if (edge == -1)
        {
            return -1;
        }

        int opposite = (edge + 3) % 6;

        bool steppingBack = selectedShape.hasConnector && selectedShape.connector.hexConnected[selectedShape.connector.hexConnected.Count - 2] == goTo;

        if (!steppingBack && !couldGo[edge])
        {
            return -1;
        }

        if (steppingBack)
        {
            //deleting move
            for (int i = pastMoves.Count - 1; i >= 0; i--)
            {
                if (pastMoves[i].shape == selectedShape)
                {
                    pastMoves.RemoveAt(i);
                    break;
                }
            }

            //updating connector
            selectedShape.connector.hexConnected.RemoveAt(selectedShape.connector.hexConnected.Count - 1);
            // pointBefore is the inner point the shape had in the hex it returns to.
            int pointBefore = selectedShape.connector.connectedInnerPoints[selectedShape.connector.connectedInnerPoints.Count - 2];
            selectedShape.connector.connectedInnerPoints.RemoveAt(selectedShape.connector.connectedInnerPoints.Count - 1);

            // With fewer than two hexes left the shape is back at its start, and the connector is
            // destroyed.
            if (selectedShape.connector.hexConnected.Count < 2)
            {
                selectedShape.hasConnector = false;
                Destroy(selectedShape.connector.gameObject);
                selectedShape.connector = null;
            }

            // The shape's own edge in the hex it leaves is set back to -2. The matching edge in
            // the hex it returns to is freed through the opposite index of innerPoint, and the entry
            // it returns to is taken again.
            selectedShape.hex.filled[selectedShape.innerPoint] = -2;
            goTo.filled[(selectedShape.innerPoint + 3) % 6] = -2;
            goTo.filled[pointBefore] = -1;

            // Stepping back restores the side that the forward step took.
            selectedShape.sides++;
            selectedShape.innerPoint = pointBefore;
            selectedShape.SetUpShape();
            selectedShape.hex = goTo;
            selectedShape.transform.parent = goTo.transform;

            // List.Remove drops only the first matching entry.
            usedHexes.Remove(goTo);
        }
        else
        {

            // The first move creates a connector seeded with the starting hex and inner point.
            if (!selectedShape.hasConnector)
            {
                selectedShape.hasConnector = true;
                GameObject newConnector = Instantiate(connectorPrefab, grid.transform);
                selectedShape.connector = newConnector.GetComponent<Connector>();
                selectedShape.connector.shape = selectedShape;
                selectedShape.connector.hexConnected.Add(selectedShape.hex);
                selectedShape.connector.connectedInnerPoints.Add(selectedShape.innerPoint);

                selectedShape.connector.SetUp();
            }


            usedHexes.Add(selectedShape.hex);
            Move move = new Move(selectedShape, selectedShape.hex, selectedShape.innerPoint, goTo, opposite);
            pastMoves.Add(move);
            selectedShape.connector.hexConnected.Add(goTo);
            selectedShape.connector.connectedInnerPoints.Add(opposite);

            // Links the path through the old hex both ways: entering by 0 and leaving by 2 sets
            // filled[0] = 2 and filled[2] = 0. The entry edge of the new hex becomes -1, taken
            // with no other end yet.
            selectedShape.hex.filled[selectedShape.innerPoint] = edge;
            selectedShape.hex.filled[edge] = selectedShape.innerPoint;
            goTo.filled[opposite] = -1;
            selectedShape.innerPoint = opposite;

            // Each step costs a side; at one side the shape is placed and can only step back.
            selectedShape.sides -= 1;
            selectedShape.SetUpShape();
            selectedShape.hex = goTo;

            selectedShape.transform.parent = goTo.transform;
            usedHexes.Add(goTo);
        }

        // Refreshes couldGo from the new hex so the next frame checks moves from there.
        CheckCouldGo();
        return 1;

    }

    /// <summary>
    /// Signed number of edge steps from one edge to another, wrapped to -2..3 with both ±3 reported
    /// as 3: from 5 to 1 gives -4 + 6 = 2, and from 4 to 1 gives -3, reported as 3.
    /// </summary>
    public int GetEdgeAngle(int from, int to)
    {
        int edgeDifference = to - from;
        if (edgeDifference > 3) edgeDifference -= 6;
        if (edgeDifference < -3) edgeDifference += 6;
        if (Mathf.Abs(edgeDifference) == 3) edgeDifference = 3;
        return edgeDifference;
    }
}
