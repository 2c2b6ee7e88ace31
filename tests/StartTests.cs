/*
 * Loads the scene without Start to watch the intro give way to the title. The game stays hidden
 * until a key opens mode select, which has one-, two- and four-sided shapes. Other tests check
 * that each mode shape opens its mode and that the title uses the palette from the save file.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class StartTests : SceneTest
{
    [Fact]
    public void IntroThenTitleThenModeSelectOnAKey()
    {
        Scene.Load(save);
        Frames(5);
        // Within five frames the intro object is gone and the title is up, and the game stays
        // inactive even after sixty more frames.
        Assert.Null(Find<IntroWakeUp>());
        var title = Find<WakeUp>();
        Assert.NotNull(title);
        Assert.False(Scene.Game.activeInHierarchy);
        Frames(60);
        Assert.False(Scene.Game.activeInHierarchy);

        Player.Execute("key Space");
        Frames(120);
        Assert.Equal(GameMode.GameModeSelect, Game.gameMode);
        Assert.Equal(new[] { 1, 2, 4 }, Game.shapes.Select(s => s.sides).OrderBy(s => s));
        Assert.Contains("video soldariointro.m4v", log.ToString());
    }

    [Fact]
    public void EachModeShapeOpensItsMode()
    {
        foreach (var (sides, mode) in new[] { (1, GameMode.Levels), (2, GameMode.Endless), (4, GameMode.LevelEditor) })
        {
            Start();
            Open(sides);
            Assert.Equal(mode, Game.gameMode);
        }
        // The last loop pass opened the editor, so the grid is in edit mode.
        Assert.True(Game.grid.editMode);
    }

    [Fact]
    public void TitleTakesTheSavedPalette()
    {
        // A save holding only the palette choice is enough for the title to use palette 2.
        File.WriteAllText(Path.Combine(save, "save.json"), "{\"whichPalette\":2}");
        Scene.Load(save);
        Frames(10);
        var title = Find<WakeUp>();
        Assert.Equal(title.palettes[2].shapeColor, title.mine.color);
        Assert.Equal(title.palettes[2].backgroundColor, Camera.main.backgroundColor);
    }
}
