/*
 * Tests archiving an ended round and browsing the archive afterwards. Each test starts from
 * Play.EndedRound, presses the scene's buttons through Host.Click and advances time with
 * Engine.Frame or Engine.Run. The shared ArchiveRound helper shelves the current round under a
 * name, so the browsing test can start from an item that is already on the shelf.
 */
using System.Linq;
using Archive;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ArchiveTests
{
    /// <summary>
    /// Opens the name prompt, types the name, confirms and returns the last button under the shelf.
    /// That is the newest item only if new items are appended at the end of the shelf's children.
    /// Passing true also finds buttons while the archive page, and with it the shelf, is hidden.
    /// </summary>
    private static ArchivedConstellationButton ArchiveRound(Scene scene, string name)
    {
        Host.Click(scene.Archive);
        scene.NameField.text = name;
        Host.Click(scene.Confirm);
        return scene.Shelf.GetComponentsInChildren<ArchivedConstellationButton>(true).Last();
    }

    [Fact]
    public void Archiving_shelves_a_named_copy_and_resets_the_box_without_pay()
    {
        var scene = Play.EndedRound();
        Host.Click(scene.Archive);
        Assert.True(scene.NamePrompt.activeSelf);
        Assert.False(scene.Archive.gameObject.activeSelf || scene.IntoStardust.gameObject.activeSelf);
        Host.Click(scene.Cancel);
        Assert.False(scene.NamePrompt.activeSelf);
        Assert.True(scene.Archive.gameObject.activeSelf && scene.IntoStardust.gameObject.activeSelf);
        // The field is filled before the prompt is opened, so the next assertion shows that
        // opening the prompt clears any earlier text.
        scene.NameField.text = "old";
        Host.Click(scene.Archive);
        Assert.Equal("", scene.NameField.text);

        var item = ArchiveRound(scene, "Orion");
        Assert.Equal("Orion", item.Name);
        var copy = item.ContentsParent.GetChild(0);
        Assert.Equal(4, copy.GetComponentsInChildren<Star>(true).Length);
        Assert.Empty(copy.GetComponentsInChildren<ConnectToClosestStars>(true));
        // The last argument compares to 4 decimal places, so the shelved copy must be shrunk to
        // SMALL_SCALE in world terms.
        Assert.Equal(ArchivedConstellationButton.SMALL_SCALE, copy.lossyScale.x, 4);
        Assert.All(copy.GetComponentsInChildren<Transform>(true), t => Assert.Equal(8, t.gameObject.layer));

        Assert.Equal(0, scene.PrimalBox.transform.childCount);
        Assert.False(scene.AfterExplosion.activeSelf);
        Assert.True(scene.Explode.gameObject.activeInHierarchy);
        // Exactly one root object may be the flying copy, which the Cloner names after its
        // original with "(Clone)" appended.
        var flying = Assert.Single(Engine.Roots, g => g.name.StartsWith("Capture box(Clone)"));
        // At 0.96 s the flying copy has shrunk below 0.3; by 1 s it is destroyed and so compares
        // equal to null.
        Engine.Run(0.96f);
        Assert.True(flying.transform.lossyScale.x < 0.3f);
        Engine.Run(0.04f);
        Assert.True(flying == null);
        Engine.Run(5);
        // Even after 5 more seconds no money arrives, because archiving pays nothing.
        Assert.Equal(0, scene.ShopUI.CurrentMoney.Money);
    }

    [Fact]
    public void Browsing_inspects_a_constellation_and_goes_back_to_the_shelf_and_the_game()
    {
        var scene = Play.EndedRound();
        var item = ArchiveRound(scene, "Lyra");
        var contents = item.ContentsParent.GetChild(0);
        // Layer indices become bit masks. The 1 used below is the bit of layer 0.
        int StarsLayer = 1 << LayerMask.NameToLayer("StarsLayer"), UIStarsLayer = 1 << LayerMask.NameToLayer("UIStarsLayer");

        Host.Click(scene.OpenArchive);
        Assert.False(scene.MainCanvas.activeSelf);
        Assert.True(scene.ArchivePage.activeSelf);
        // While the archive is browsed, the camera shows only UIStarsLayer out of these three
        // bits.
        Assert.Equal(UIStarsLayer, Camera.main.cullingMask & (StarsLayer | UIStarsLayer | 1));
        Engine.Frame();
        Play.Near(scene.Shelf.position, item.ContentsParent.position);

        Host.Click(item.GetComponentInChildren<Button>());
        Assert.Equal("Lyra", scene.NameLabel.text);
        Assert.False(scene.Shelf.gameObject.activeSelf);
        // Two seconds let the inspected copy travel to the origin and grow to scale 1.
        Engine.Run(2);
        Play.Near(Vector3.zero, contents.position);
        Assert.Equal(1, contents.lossyScale.x, 4);

        Host.Click(scene.Back);
        Assert.Equal("Archive", scene.NameLabel.text);
        Assert.True(scene.Shelf.gameObject.activeSelf);
        Engine.Run(2);
        // The second Back leaves the archive, and the camera again shows StarsLayer and layer 0
        // but not UIStarsLayer.
        Assert.Equal(item.ContentsParent, contents.parent);
        Play.Near(item.ContentsParent.position, contents.position);
        Assert.Equal(ArchivedConstellationButton.SMALL_SCALE, contents.lossyScale.x, 4);

        Host.Click(scene.Back);
        Assert.False(scene.ArchivePage.activeSelf);
        Assert.True(scene.MainCanvas.activeSelf);
        Assert.Equal(StarsLayer | 1, Camera.main.cullingMask & (StarsLayer | UIStarsLayer | 1));
    }
}
