/*
 * Follows the tutorial ring through level 1. The ring sits on the shape, moves to hex 1 while the
 * button is held and to the check button after the win. On the right-click level, after a drag,
 * the mouse hint shows the right click, and a reset marks the lesson taught.
 */
using UnityEngine;
using Xunit;

public class TutorialTests : SceneTest
{
    /// <summary>
    /// Counts as near within half a world unit.
    /// </summary>
    static bool Near(Component a, Component b) => Vector2.Distance(a.transform.position, b.transform.position) < 0.5f;

    [Fact]
    public void RingLeadsTheFirstMovesThenTheRightClickLesson()
    {
        Start();
        Open(1);
        var ring = Game.tutorialDisplay;
        var mouse = Find<mouseScript>();
        var shape = Game.shapes[0];
        Frames(60);
        Assert.True(Near(ring, shape));
        Assert.True(mouse.on);
        Assert.False(mouse.rightClick);

        // Holding the button on the shape without dragging for sixty frames moves the ring to hex
        // 1.
        Engine.MouseWorld = shape.transform.position;
        Engine.SetMouseButton(0, true);
        Frames(60);
        Assert.True(Near(ring, Hex(1)));
        Engine.SetMouseButton(0, false);
        Frames(1);
        Win();
        Frames(60);
        Assert.True(Near(ring, Find<PreviousLevelButton>()));

        Check();
        OpenLevel(ring.rightClickLevel);
        shape = Game.shapes[0];
        // After this drag, the mouse hint shows the right click, and a right click resets the
        // shape to three sides.
        Drag(shape, Hex(2), Hex(4));
        Frames(60);
        Assert.True(mouse.on && mouse.rightClick);
        Assert.True(Near(ring, shape));
        Click(shape, 1);
        Assert.Equal(3, shape.sides);
        Assert.True(ring.taughtRightClick);
    }
}
