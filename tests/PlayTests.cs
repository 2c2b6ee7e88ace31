/*
 * Plays level 1, whose single three-sided shape must step from hex 0 to hex 1 and then to hex 2.
 * The tests check how sides, errors, moves and the delayed win change. They also check undo and a
 * right-click reset, and the haptic and sound lines each step writes to the log.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class PlayTests : SceneTest
{
    public PlayTests()
    {
        Start();
        Open(1);
    }

    [Fact]
    public void StepsCostSidesRefusedStepsCountErrorsAndAllDownToOneWins()
    {
        Assert.Equal(1, Game.level);
        var shape = Game.shapes.Single();
        // A drag straight to hex 2 is refused, which counts an error, keeps the shape's sides and
        // logs a warning haptic and the error sound.
        Drag(Hex(0), Hex(2));
        Assert.Equal(1, Game.errorsMade);
        Assert.Equal(3, shape.sides);
        Assert.Contains("haptic warning", log.ToString());
        Assert.Contains("sound SFX_Error", log.ToString());

        Drag(Hex(0), Hex(1));
        Assert.Equal(2, shape.sides);
        Assert.Equal(Hex(1), shape.hex);
        Assert.True(shape.hasConnector);
        Drag(shape, Hex(2));
        Assert.Equal(1, shape.sides);
        Assert.Equal(2, Game.timesMoved);
        // The win is not set the moment the shape reaches one side; it takes frames to register.
        Assert.False(Game.won);
        Frames(150);
        Assert.True(Game.won);
        Assert.Contains("sound SFX_LevelOver", log.ToString());
    }

    [Fact]
    public void UndoButtonTakesBackTheLastMoveAndRightClickResetsAShape()
    {
        var shape = Game.shapes.Single();
        // One drag over two hexes counts as two moves, and undo takes back only the second.
        Drag(Hex(0), Hex(1), Hex(2));
        Frames(30);
        Click(Find<UndoButton>());
        Assert.Equal(2, shape.sides);
        Assert.Equal(Hex(1), shape.hex);
        Assert.Single(Game.pastMoves);

        // A right click on the shape clears every move and restores its three sides, hex 0 and
        // inner point 6.
        Click(shape, 1);
        Assert.Equal(3, shape.sides);
        Assert.Equal(Hex(0), shape.hex);
        Assert.Equal(6, shape.innerPoint);
        Assert.Empty(Game.pastMoves);
        Assert.False(shape.hasConnector);
    }

    [Fact]
    public void MovePlaysTheWooshAtThePitchOfItsSideCount()
    {
        var shape = Game.shapes.Single();
        ClearLog();
        Drag(Hex(0), Hex(1));
        Assert.Contains("haptic selection", log.ToString());
        Assert.Contains("haptic impact 2", log.ToString());
        // Landing on two sides plays the drag sound at pitch 1.333, and landing on one side plays
        // the finished sound at pitch 1.
        Assert.Contains("sound SFX_LineDragged pitch 1.333 volume 0.35", log.ToString());
        Drag(shape, Hex(2));
        Assert.Contains("haptic success", log.ToString());
        Assert.Contains("sound SFX_LineFinished pitch 1 volume 0.35", log.ToString());
    }
}
