/*
 * Drives the level editor, opened from the four-sided mode-select shape, with raw mouse clicks and
 * checks how the grid answers. Left clicks on an edge's midpoint toggle a wall on both hexes
 * sharing it. Clicks on a hex add and remove its spawn shape's sides, and right clicks on an empty
 * hex turn it off. The test then checks that an edge beside an inactive hex takes neither wall nor
 * shape, and that leaving the editor makes every hex active again.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class EditorTests : SceneTest
{
    public EditorTests()
    {
        Start();
        Open(4);
    }

    /// <summary>
    /// The edge's two line points are taken as local to the hex and shifted by its world position,
    /// so the click lands on the edge and not on the hex's centre.
    /// </summary>
    static Vector2 EdgeMiddle(Hex hex, int edge) =>
        hex.transform.position + (hex.edges[edge].GetPosition(0) + hex.edges[edge].GetPosition(1)) / 2f;

    [Fact]
    public void EdgesToggleWallsLeftClicksAddAndRightClicksTakeAway()
    {
        Assert.Equal(GameMode.LevelEditor, Game.gameMode);
        Assert.Contains(Game.hexes, h => h.inactive);
        var first = Game.hexes.First(h => h.pos.x == 0 && h.pos.y == 0);
        // The assertions below show that neighbour 0 stores the same shared edge as its own edge
        // 3.
        var second = first.neighbors[0];

        Player.Click(EdgeMiddle(first, 0), 0);
        Assert.Equal(Edge.Wall, first.edgeTypes[0]);
        Assert.Equal(Edge.Wall, second.edgeTypes[3]);
        Player.Click(EdgeMiddle(first, 0), 0);
        Assert.Equal(Edge.Normal, first.edgeTypes[0]);
        Assert.Equal(Edge.Normal, second.edgeTypes[3]);
        Player.Click(EdgeMiddle(first, 3), 0);
        Assert.Equal(Edge.Wall, first.edgeTypes[3]);

        // On a hex with no shape, a left click creates a one-sided shape and the next raises it to
        // two. Each right click lowers it, and a right click at one side removes it.
        Click(second);
        Assert.Equal(1, second.spawnShape.sides);
        Click(second);
        Assert.Equal(2, second.spawnShape.originalSides);
        Click(second, 1);
        Assert.Equal(1, second.spawnShape.originalSides);
        Click(second, 1);
        Assert.Null(second.spawnShape);

        // A right click on a hex with no shape turns the hex off, and a left click turns it back
        // on.
        Click(first, 1);
        Assert.True(first.inactive);
        Click(first);
        Assert.False(first.inactive);
        Frames(30);

        // Once the first hex is back on, exactly one hex of the opened grid stays inactive, or
        // Single would throw.
        var off = Game.hexes.Single(h => h.inactive);
        var beside = Game.hexes.First(h => !h.inactive && h.neighbors.Contains(off));
        int shapes = Game.shapes.Count;
        // The index of the inactive hex in beside's neighbours is the index of the edge they
        // share.
        Player.Click(EdgeMiddle(beside, System.Array.IndexOf(beside.neighbors, off)), 0);
        Assert.Null(beside.spawnShape);
        Assert.Equal(shapes, Game.shapes.Count);
        Assert.DoesNotContain(Edge.Wall, beside.edgeTypes);

        // Check takes the editor back to mode select, which brings back every inactive hex.
        Check();
        Assert.Equal(GameMode.GameModeSelect, Game.gameMode);
        Assert.DoesNotContain(Game.hexes, h => h.inactive);
        Open(4);
        Assert.Equal(GameMode.LevelEditor, Game.gameMode);
    }
}
