/*
 * Opens the first level and works the menu. The menu slides the game to the grid's menu position
 * and back, while its buttons toggle mute and haptics, recolour hovered link text and log a store
 * URL. Further tests cover assist mode's counts, the level name and stats text with Escape
 * quitting, and rank progress under armor progression. Most checks read the engine log, which is
 * cleared before each group so only that group's output is seen.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests : SceneTest
{
    public MenuTests()
    {
        Start();
        Open(1);
    }

    [Fact]
    public void MenuSlidesTheGameAndItsButtonsMuteTurnOffHapticsAndOpenTheStore()
    {
        Click(Find<MenuButton>());
        Frames(90);
        Assert.True(Game.menuOn);
        Assert.False(Game.menuMoving);
        // While the menu is open, the game's root moves close to grid.menuVector, and closing it
        // moves the root back to the origin.
        Assert.True(Vector3.Distance(Game.grid.menuVector, Scene.Game.transform.position) < 0.2f);

        ClearLog();
        // Muted, the click plays no sound, and unmuted it logs the line-click sound.
        Click(Find<AudioManager>());
        Assert.True(Services.AudioManager.muted);
        Assert.DoesNotContain("sound", log.ToString());
        Click(Find<AudioManager>());
        Assert.False(Services.AudioManager.muted);
        Assert.Contains("sound SFX_LineClicked", log.ToString());

        Click(Find<HapticsButton>());
        Assert.False(Services.Haptics.on);
        ClearLog();
        // With haptics off, clicking the assist button logs no haptic output.
        Click(Find<AssistMode>());
        Assert.DoesNotContain("haptic", log.ToString());
        Click(Find<HapticsButton>());
        Assert.True(Services.Haptics.on);

        var links = Find<SoldaRioLinks>();
        // A frame must pass before the hover colour updates, both when the mouse is over the text
        // and after it leaves.
        Engine.MouseWorld = links.transform.position;
        Frames(1);
        Assert.Equal(Services.Visuals.selectedColor, links.text.color);
        Engine.MouseWorld = Vector2.zero;
        Frames(1);
        Assert.Equal(Services.Visuals.shapeColor, links.text.color);

        Click(Find<mouseScript2>());
        Assert.Contains("OpenURL: https://store.", log.ToString());
        ClearLog();

        Click(Find<MenuButton>());
        Frames(90);
        Assert.False(Game.menuOn);
        Assert.True(Vector3.Distance(Vector3.zero, Scene.Game.transform.position) < 0.2f);
    }

    [Fact]
    public void AssistModeTogglesAndCountsOneSidedShapesAndSides()
    {
        Click(Find<AssistMode>());
        Frames(5);
        Assert.True(Game.assistMode);
        var quota = Find<AssistMode>().quota;
        // The quota's first line rises from 0 to 1 once the only shape is stepped down to one
        // side, and the shape shows its three sides.
        Assert.Equal("0\n_\n\n\n\n1", quota.text);
        Assert.Equal("3", Game.shapes[0].assistText.text);
        Drag(Hex(0), Hex(1), Hex(2));
        Frames(5);
        Assert.Equal("1\n_\n\n\n\n1", quota.text);
        Click(Find<AssistMode>());
        Assert.False(Game.assistMode);
    }

    [Fact]
    public void LevelNameAndStatsFollowTheGameAndEscapeQuits()
    {
        Assert.Equal("line", Game.levelName.text);
        // The first drag skips a hex and is refused, and the second succeeds, so the stats show
        // one move and one error after under ten seconds.
        Drag(Hex(0), Hex(2));
        Drag(Hex(0), Hex(1));
        Assert.StartsWith("time\n00:00:0", Game.statsDisplay.text);
        Assert.EndsWith("moves\n1\nerrors\n1", Game.statsDisplay.text);
        Player.Execute("key Escape");
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void WithArmorProgressionEnoughScoreRaisesTheRank()
    {
        // With the first unlock threshold at 5, level 1's win raises the rank to 1, selects
        // palette 1 and leaves the score at 0.
        Services.Visuals.armorProgression = true;
        Services.Visuals.whenUnlock[0] = 5;
        Win();
        Check();
        Assert.Equal(1, Services.Visuals.rank);
        Assert.Equal(1, Services.Visuals.which);
        Assert.Equal(0, Game.score);
    }
}
