/*
 * Plays the levels mode's level select, where each level is a shape on a numbered hex. The tests
 * check that wins open new levels and that an exit level unlocks the next page, with 4 on page 0
 * and 8 on page 1. They also check palette unlocks and their saving, the restoring of a save with
 * replayed moves in a fresh scene, and the debug skip. The constructor only runs Start, so each
 * test opens the mode itself, often through WinPageZeroExit.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class LevelSelectTests : SceneTest
{
    public LevelSelectTests() => Start();

    [Fact]
    public void WinsOpenNeighboursAndTheExitLevelOpensTheNextPage()
    {
        Open(1);
        Win();
        // After a won level, Check returns to level select rather than mode select.
        Check();
        Assert.True(Game.inLevelSelect);
        Assert.True(Game.levelSaves[1].won);

        // With only level 1 won, clicking level 3 stays in level select while level 2 opens.
        OpenLevel(3);
        Assert.True(Game.inLevelSelect);
        OpenLevel(2);
        Assert.False(Game.inLevelSelect);
        Assert.Equal(2, Game.level);
        Assert.Equal("turn", Game.levelName.text);
        Win();
        Check();
        // Winning level 2 leaves page 1 locked, and winning level 4, page 0's exit level, unlocks
        // it.
        Assert.False(Game.grid.pageUnlocked[1]);
        OpenLevel(4);
        Win();
        Check();
        Assert.True(Game.grid.pageUnlocked[1]);

        // After the slide settles, page 1 shows levels 5 to 8 as its shapes.
        Click(Find<NextLevelButton>());
        Frames(120);
        Assert.Equal(1, Game.grid.currentLevelSelect);
        Assert.Equal(new[] { 5, 6, 7, 8 }, Game.shapes.Select(s => s.hex.number).OrderBy(n => n));
        OpenLevel(5);
        Check();
        // Level 5 is opened and left unplayed. Check then returns to page 1, the previous-page
        // button goes to page 0, and a second Check leaves for mode select.
        Click(Find<PreviousLevelSelectPage>());
        Frames(120);
        Assert.Equal(0, Game.grid.currentLevelSelect);
        Check();
        Assert.Equal(GameMode.GameModeSelect, Game.gameMode);
        Assert.False(Game.inLevelSelect);
        Open(1);
        // Reopening levels shows page 1, not page 0 where the player left.
        Assert.Equal(1, Game.grid.currentLevelSelect);
    }

    [Fact]
    public void WinningPageOnesExitLevelLeadsToTheVictoryPage()
    {
        WinPageZeroExit();
        Click(Find<NextLevelButton>());
        Frames(120);
        // Level 7 is skipped, so page 2 unlocks from exit level 8 without all of page 1 won.
        WinLevels(5, 6, 8);
        Assert.True(Game.grid.pageUnlocked[2]);
        Click(Find<NextLevelButton>());
        Frames(120);
        Assert.Equal(2, Game.grid.currentLevelSelect);
        // A local position near zero means the victory page has slid into view.
        Assert.True(Game.victoryPage.transform.localPosition.magnitude < 0.1f);
    }

    [Fact]
    public void ExitLevelAndAFinishedPageUnlockPalettesAndASwatchPicksOneThatIsSaved()
    {
        WinPageZeroExit();
        // Winning the exit level unlocks palette 2 and selects it, and asks for the palette
        // lesson.
        Assert.True(Services.Visuals.palettesUnlocked[2]);
        Assert.False(Services.Visuals.palettesUnlocked[1]);
        Assert.Equal(2, Services.Visuals.which);
        Assert.True(Game.tutorialDisplay.tryTeachPalettes);
        // Level 3 completes page 0's levels 1 to 4, which unlocks palette 1 and switches to it.
        WinLevels(3);
        Assert.True(Services.Visuals.palettesUnlocked[1]);
        Assert.Equal(1, Services.Visuals.which);

        Click(Find<MenuButton>());
        Frames(90);
        Assert.True(Game.tutorialDisplay.taughtPalettes);
        var swatches = Find<Visuals>().GetComponentsInChildrenOf<PaletteButton>().ToList();
        Click(swatches.Single(p => p.which == 2));
        Frames(5);
        Assert.Equal(2, Services.Visuals.which);
        // Clicking swatch 3, which is still locked, leaves palette 2 chosen, and the save file
        // keeps 2.
        Click(swatches.Single(p => p.which == 3));
        Frames(5);
        Assert.Equal(2, Services.Visuals.which);
        Assert.Equal(2, JsonUtility.FromJson<Save>(File.ReadAllText(Path.Combine(save, "save.json"))).whichPalette);
    }

    [Fact]
    public void ANewSceneRestoresTheSaveAndReplaysALevelsMoves()
    {
        WinPageZeroExit();
        OpenLevel(3);
        Drag(Hex(0), Hex(1));
        Frames(90);
        int score = Game.score;

        // Start reloads the scene from the same save folder. Level 3 gets a save key though it is
        // unwon, because it holds a move.
        Start();
        Assert.Equal(score, Game.score);
        Assert.True(Services.Visuals.palettesUnlocked[2]);
        Assert.True(Game.grid.pageUnlocked[1]);
        Assert.Equal(new[] { 1, 2, 3, 4 }, Game.levelSaves.Keys.OrderBy(k => k));
        Assert.True(Game.levelSaves[4].won);
        Open(1);
        Assert.True(Game.inLevelSelect);
        OpenLevel(3);
        Assert.Single(Game.pastMoves);
        // The replay puts the shape that started on hex 0 onto hex 1 with one side left.
        Assert.Equal(Hex(1), Hex(0).spawnShape.hex);
        Assert.Equal(1, Hex(0).spawnShape.sides);
    }

    [Fact]
    public void DebugSkipJumpsToLevelSevenAndNewGameRestartsIt()
    {
        Open(1);
        // Debug skip opens level 7 and removes its own button.
        Click(Find<DebugSkipButton>());
        Frames(120);
        Assert.Equal(7, Game.level);
        Assert.Null(Find<DebugSkipButton>());
        Drag(Hex(0), Hex(2));
        Assert.Single(Game.pastMoves);
        var before = Hex(0);

        Click(Find<MenuButton>());
        Frames(90);
        Click(Find<NewGameButton>());
        Frames(120);
        Assert.False(Game.menuOn);
        Assert.Equal(7, Game.level);
        // New game rebuilds level 7 from new hex objects and replays as many moves as level 7's
        // save holds.
        Assert.NotEqual(before, Hex(0));
        Assert.Equal(Game.levelSaves[7].moves.Count, Game.pastMoves.Count);
    }
}
