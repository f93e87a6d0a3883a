using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The engine is one world for the whole process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Drives the example's scene as a player would, through the host's clicks.</summary>
static class Play
{
    public const int Eraser = 0, StarEntry = 1, GunpowderEntry = 2, TripleStarEntry = 3;

    /// <summary>The scene after its first frame, in which the game starts.</summary>
    public static Scene Start()
    {
        var scene = Scene.Load();
        Engine.Frame();
        return scene;
    }

    public static Button Cell(Scene scene, int row, int column) => scene.Grid.GetChild(row * 5 + column).GetComponent<Button>();

    public static int[] OpenCells(Scene scene) =>
        Enumerable.Range(0, scene.Grid.childCount).Where(i => scene.Grid.GetChild(i).name == "Cell(Clone)").ToArray();

    public static void Place(Scene scene, int entry, int row, int column)
    {
        Host.Click(scene.PalletButtons.GetChild(entry).GetComponent<Button>());
        Host.Click(Cell(scene, row, column));
    }

    public static void RunUntil(Func<bool> done, float seconds)
    {
        for (int i = 0; i < seconds / Engine.FrameTime && !done(); i++)
            Engine.Frame();
    }

    /// <summary>Four stars around a charge in the centre, exploded and come to rest.</summary>
    public static Scene EndedRound()
    {
        var scene = Start();
        foreach (var (row, column) in new[] { (1, 2), (2, 1), (2, 3), (3, 2) })
            Place(scene, StarEntry, row, column);
        Place(scene, GunpowderEntry, 2, 2);
        Host.Click(scene.Explode);
        RunUntil(() => scene.AfterExplosion.activeSelf, 20);
        return scene;
    }

    public static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.01f) =>
        Assert.True(Vector3.Distance(expected, actual) < tolerance, $"expected {expected}, got {actual}");
}
