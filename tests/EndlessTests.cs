/*
 * Opens endless mode from the two-sided mode-select shape and checks that a generated level mixes
 * mirrors with plain shapes. After one move and a scene restart on the same save folder, the test
 * checks that the layout and the move come back. It then puts an unknown shape's move at the head
 * of the saved list and expects the replay to stop before any move. A second test checks that
 * giving up returns to mode select and leaves a save under key -1.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class EndlessTests : SceneTest
{
    public EndlessTests()
    {
        Start();
        Open(2);
    }

    [Fact]
    public void GeneratedLevelWithMirrorsResumesWithItsMoveAfterARestart()
    {
        Assert.Equal(GameMode.Endless, Game.gameMode);
        Assert.Contains(Game.shapes, s => s is Mirror);
        Assert.Contains(Game.shapes, s => s.GetType() == typeof(Shape));
        // Each shape's type, sides and hex index are recorded so the reloaded level, which is made
        // of new objects, can be compared by position.
        var layout = Game.shapes.Select(s => (s.GetType(), s.sides, Game.hexes.IndexOf(s.hex))).ToList();

        // Takes the first shape that has an empty neighbour, so the drag is a single step onto a
        // free hex.
        var shape = Game.shapes.First(s => s.hex.neighbors.Any(n => n != null && n.spawnShape == null));
        var target = shape.hex.neighbors.First(n => n != null && n.spawnShape == null);
        int moved = Game.shapes.IndexOf(shape), targetIndex = Game.hexes.IndexOf(target);
        Drag(shape, target);
        Assert.Single(Game.pastMoves);
        // The frames let the move finish and be saved before the scene is reloaded.
        Frames(90);

        Start();
        Open(2);
        // Compares originalHex, because the replayed move has changed the moved shape's current
        // hex.
        Assert.Equal(layout.Select(l => (l.Item1, l.Item3)), Game.shapes.Select(s => (s.GetType(), Game.hexes.IndexOf(s.originalHex))));
        Assert.Single(Game.pastMoves);
        // One step costs one side, so after the replay the moved shape sits on the target hex with
        // one side fewer.
        Assert.Equal(layout[moved].sides - 1, Game.shapes[moved].sides);
        Assert.Equal(targetIndex, Game.hexes.IndexOf(Game.shapes[moved].hex));

        // A saved move whose shape the level no longer has stops the replay there.
        string file = Path.Combine(save, "save.json");
        File.WriteAllText(file, File.ReadAllText(file).Replace("\"level\":-1,\"won\":false,\"moves\":[",
            "\"level\":-1,\"won\":false,\"moves\":[{\"sn\":99,\"fhn\":0,\"fhnip\":6,\"thn\":1,\"thnip\":3},"));
        Start();
        Open(2);
        Assert.Equal(GameMode.Endless, Game.gameMode);
        Assert.Empty(Game.pastMoves);
    }

    [Fact]
    public void GivingUpGoesBackToModeSelect()
    {
        Check();
        Assert.Equal(GameMode.GameModeSelect, Game.gameMode);
        // Endless play is saved under key -1, the same key the edited save text matches.
        Assert.True(Game.levelSaves.ContainsKey(-1));
    }
}
