/*
 * Checks movement and save rules across modes, with each test starting its own scene. Stepping
 * back onto the last hex, or undoing the step, frees the path. Endless play and the editor leave
 * the levels' saves unchanged. Resetting a shape cancels a win, and walls refuse steps. A saved
 * move the level no longer accepts wipes that level's save.
 */
using System.IO;
using System.Linq;
using Xunit;

public class RulesTests : SceneTest
{
    [Fact]
    public void AStepBackOntoTheLastHexUndoesThatStep()
    {
        Start();
        Open(1);
        var shape = Game.shapes[0];
        // Returning to hex 0 within the drag cancels the step, so no move is stored and no error
        // is counted.
        Drag(Hex(0), Hex(1), Hex(0));
        Assert.Equal(3, shape.sides);
        Assert.Equal(Hex(0), shape.hex);
        Assert.Empty(Game.pastMoves);
        Assert.False(shape.hasConnector);
        Assert.Equal(0, Game.errorsMade);
    }

    [Fact]
    public void AStepTakenBackOrUndoneFreesThePathItLeft()
    {
        // Runs once ending the path with a step back and once with the undo button, each on a
        // fresh scene in the editor.
        foreach (bool undo in new[] { false, true })
        {
            Start();
            Open(4);
            // Two clicks make a two-sided shape; the drag's own click adds its third side.
            Click(Hex(7));
            Click(Hex(7));
            if (undo)
            {
                Drag(Hex(7), Hex(5), Hex(6));
                Click(Find<UndoButton>());
            }
            else Drag(Hex(7), Hex(5), Hex(6), Hex(5));
            Assert.Equal(Hex(5), Hex(7).spawnShape.hex);
            // Hex 5's own shape then steps to hex 8 with no error counted.
            Drag(Hex(5), Hex(8));
            Assert.Equal(0, Game.errorsMade);
            Assert.Equal(Hex(8), Hex(5).spawnShape.hex);
        }
    }

    [Fact]
    public void EndlessAndTheEditorLeaveLevelsSavesAlone()
    {
        Start();
        Open(1);
        Win();
        // The first Check returns to level select and the second to mode select. The next Check
        // gives up endless.
        Check();
        Check();
        Open(2);
        Check();
        Assert.Equal(GameMode.GameModeSelect, Game.gameMode);

        Open(4);
        Assert.True(Game.levelSaves[1].won);
        // Level 1's saved moves keep their thn values 1 and 2 after the editor's level is won.
        Assert.Equal(new[] { 1, 2 }, Game.levelSaves[1].moves.Select(m => m.thn));
        Drag(Hex(5), Hex(8), Hex(9));
        Frames(150);
        Assert.True(Game.won);
        Assert.True(Game.levelSaves[1].won);
        Assert.Equal(new[] { 1, 2 }, Game.levelSaves[1].moves.Select(m => m.thn));
    }

    [Fact]
    public void AWonLevelIsUnwonWhenAShapeIsReset()
    {
        Start();
        Open(1);
        Win();
        Click(Game.shapes[0], 1);
        Frames(5);
        Assert.False(Game.won);
        Assert.Equal(3, Game.shapes[0].sides);
        // Resetting a shape after a win clears the win, and winnedLerp starts falling below 1.
        Assert.True(Game.winnedLerp < 1);
    }

    [Fact]
    public void WallsRefuseSteps()
    {
        Start();
        Open(1);
        Win();
        Check();
        OpenLevel(2);
        Win();
        Check();
        OpenLevel(3);
        // Level 3 has a wall on hex 2's edge 3. The refused step counts one error and keeps the
        // two sides, and the level can still be won.
        Assert.Equal(Edge.Wall, Hex(2).edgeTypes[3]);
        Drag(Hex(2), Hex(1));
        Assert.Equal(1, Game.errorsMade);
        Assert.Equal(2, Hex(2).spawnShape.sides);
        Win();
    }

    [Fact]
    public void ASavedMoveThatNoLongerFitsWipesTheLevelsSave()
    {
        // The save marks level 1 won with one saved move that the level refuses. Opening the level
        // clears the moves and the won flag and leaves the shape at three sides.
        File.WriteAllText(Path.Combine(save, "save.json"),
            "{\"palettesUnlocked\":[true,false,false,false],\"levelDatas\":[{\"level\":1,\"won\":true,\"moves\":[{\"sn\":0,\"fhn\":0,\"fhnip\":6,\"thn\":2,\"thnip\":3}]}]}");
        Start();
        Open(1);
        OpenLevel(1);
        Assert.Equal(1, Game.level);
        Assert.Empty(Game.pastMoves);
        Assert.Empty(Game.levelSaves[1].moves);
        Assert.False(Game.levelSaves[1].won);
        Assert.Equal(3, Game.shapes[0].sides);
    }
}
