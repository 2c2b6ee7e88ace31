using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine stand-in is one static scene: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Runs the example's scene on a save folder of its own, fed clicks and keys as a player would.</summary>
public abstract class SceneTest : IDisposable
{
    protected readonly string save = Directory.CreateTempSubdirectory().FullName;
    protected readonly StringWriter log = new StringWriter();
    protected static GameController Game => Services.GameController;

    protected SceneTest() => Engine.Output = log;

    /// <summary>Intro, title, a key: mode select.</summary>
    protected void Start()
    {
        Scene.Load(save);
        Player.Frames(120);
        Player.Execute("key Space");
        Player.Frames(120);
    }

    protected static void Frames(int count) => Player.Frames(count);
    protected static void Click(Component c, int button = 0) => Player.Click(c.transform.position, button);
    protected static void Drag(params Component[] path) => Player.Drag(path.Select(c => (Vector2)c.transform.position).ToList());
    protected static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();
    protected static Hex Hex(int index) => Game.hexes[index];
    protected static Shape ShapeOf(int originalSides) => Game.shapes.First(s => s.originalSides == originalSides);

    /// <summary>From mode select, the shape with that many sides, then the new grid settles.</summary>
    protected static void Open(int sides)
    {
        Click(ShapeOf(sides));
        Frames(120);
    }

    /// <summary>For each level, each shape's path: the index of its hex, then the hexes it steps to.</summary>
    static readonly Dictionary<int, int[][]> solutions = new Dictionary<int, int[][]>
    {
        [1] = new[] { new[] { 0, 1, 2 } },
        [2] = new[] { new[] { 0, 2, 4 } },
        [3] = new[] { new[] { 0, 1 }, new[] { 2, 3 } },
        [4] = new[] { new[] { 0, 2, 4 }, new[] { 5, 3, 1 } },
        [5] = new[] { new[] { 0, 1, 2, 3 } },
        [6] = new[] { new[] { 0, 3 }, new[] { 4, 5 } },
        [7] = new[] { new[] { 0, 2, 4, 6 }, new[] { 7, 5, 3 } },
        [8] = new[] { new[] { 1, 2, 3, 4, 5 } },
    };

    /// <summary>The current level played to a win, the fill run.</summary>
    protected static void Win()
    {
        foreach (var path in solutions[Game.level])
            Drag(new Component[] { Hex(path[0]).spawnShape }.Concat(path.Skip(1).Select(Hex)).ToArray());
        Frames(150);
        Assert.True(Game.won, "level " + Game.level);
    }

    /// <summary>The check/X button.</summary>
    protected static void Check()
    {
        Click(Find<PreviousLevelButton>());
        Frames(120);
    }

    /// <summary>In level select, the level's shape.</summary>
    protected static void OpenLevel(int number)
    {
        Click(Game.shapes.First(s => s.hex.number == number));
        Frames(120);
    }

    /// <summary>In level select, each level opened and won.</summary>
    protected static void WinLevels(params int[] levels)
    {
        foreach (var level in levels)
        {
            OpenLevel(level);
            Win();
            Check();
        }
    }

    /// <summary>From mode select: levels 1, 2 and page 0's exit level 4 won, back in level select.</summary>
    protected static void WinPageZeroExit()
    {
        Open(1);
        Win();
        Check();
        WinLevels(2, 4);
    }

    protected void ClearLog() => log.GetStringBuilder().Clear();

    public virtual void Dispose()
    {
        Engine.Output = Console.Out;
        Directory.Delete(save, true);
        Assert.DoesNotContain("Exception", log.ToString());
    }
}
