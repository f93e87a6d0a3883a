/*
 * Tests the scene right after its first frame: the 5 × 5 grid and its open cells, the pallet, the
 * camera mask and the main buttons. The second test places, replaces and erases bodies, and shows
 * that closed cells refuse them.
 */
using System.Linq;
using BeforeBigBang;
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void Start_builds_the_grid_the_pallet_the_shop_and_the_main_view()
    {
        var scene = Play.Start();

        Assert.Equal(25, scene.Grid.childCount);
        // Level 0: the centre (2,2) and its four neighbours.
        Assert.Equal(new[] { 7, 11, 12, 13, 17 }, Play.OpenCells(scene));
        Assert.Equal(3, scene.PalletButtons.childCount);
        var mask = Camera.main.cullingMask;
        Assert.True((mask & 1 << LayerMask.NameToLayer("StarsLayer")) != 0 && (mask & 1 << LayerMask.NameToLayer("Default")) != 0);
        Assert.True((mask & 1 << LayerMask.NameToLayer("UIStarsLayer")) == 0);
        var screen = Host.Show();
        // Host.Show returns the screen as text, which is searched here for each button label and
        // for the money value.
        foreach (var expected in new[] { "] Explode", "] Shop", "] Expand grid", "Money \"0\"", "] Open archive" })
            Assert.Contains(expected, screen);

        // The pallet previews appear over frames. Entry 1 is still empty after one frame, and
        // after the second, entries 1 and 2 hold a Star and a Gunpowder while the eraser entry
        // stays empty.
        Engine.Frame();
        Assert.Equal(0, scene.PalletButtons.GetChild(1).childCount);
        Engine.Frame();
        Assert.Equal(0, scene.PalletButtons.GetChild(0).childCount);
        Assert.NotNull(scene.PalletButtons.GetChild(1).GetComponentInChildren<Star>());
        Assert.NotNull(scene.PalletButtons.GetChild(2).GetComponentInChildren<Gunpowder>());
    }

    [Fact]
    public void Bodies_are_placed_replaced_and_erased_in_open_cells_only()
    {
        var scene = Play.Start();
        Play.Place(scene, Play.StarEntry, 1, 2);

        var star = Assert.Single(scene.PrimalBox.GetComponentsInChildren<Star>(false));
        // Cell (1,2) lies one row from the centre, 1.5 along z.
        Play.Near(new Vector3(0, 0, 1.5f), star.transform.position);
        Assert.NotNull(star.GetComponent<BoundaryChecker>());
        Assert.True(star.GetComponent<ConnectToClosestStars>().enabled);
        float scale = star.transform.localScale.x;
        Assert.InRange(scale, 0.5f, 1.5f);
        // Mass is the cube of the random scale; a scale of 1.2, for example, gives 1.728.
        Assert.Equal(scale * scale * scale, star.Rb.mass, 4);

        // Placing into an occupied cell replaces the body that was there.
        Play.Place(scene, Play.GunpowderEntry, 1, 2);
        Assert.Empty(scene.PrimalBox.GetComponentsInChildren<Star>(false));
        Play.Near(new Vector3(0, 0, 1.5f), Assert.Single(scene.PrimalBox.GetComponentsInChildren<Gunpowder>(false)).transform.position);

        Play.Place(scene, Play.Eraser, 1, 2);
        Assert.Equal(0, scene.PrimalBox.transform.childCount);
        // With the eraser still selected, clicking an empty cell changes nothing.
        Host.Click(Play.Cell(scene, 1, 2));
        Assert.Equal(0, scene.PrimalBox.transform.childCount);

        // The corner (0,0) is not open at level 0, so nothing is placed there.
        Play.Place(scene, Play.StarEntry, 0, 0);
        Assert.Equal(0, scene.PrimalBox.transform.childCount);
    }
}
