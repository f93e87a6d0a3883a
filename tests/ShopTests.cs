/*
 * Tests the shop: turning an ended round into paying stardust, selecting and buying shop items,
 * and paying to expand the grid. All three tests start from a fresh scene via Play and act through
 * Host.Click. They read money from scene.ShopUI.CurrentMoney and add money directly where a
 * purchase needs it.
 */
using System.Linq;
using SkyObjects;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ShopTests
{
    [Fact]
    public void Stardust_resets_the_box_and_each_particle_pays_on_arrival()
    {
        var scene = Play.EndedRound();
        // The box's body count is taken before the reset, because each body becomes one flying
        // particle.
        int bodies = scene.PrimalBox.transform.childCount;

        Host.Click(scene.IntoStardust);
        Assert.Equal(0, scene.PrimalBox.transform.childCount);
        Assert.True(scene.Explode.gameObject.activeInHierarchy && scene.ShopUI.gameObject.activeSelf && scene.OpenArchive.gameObject.activeSelf);
        Assert.False(scene.AfterExplosion.activeSelf);
        // Counts root objects that carry a ParticleMove, meaning particles still in flight.
        int Flying() => Engine.Roots.Count(g => g.GetComponent<ParticleMove>() != null);
        Assert.Equal(bodies, Flying());

        var money = scene.ShopUI.CurrentMoney;
        // The loop runs at most 500 frames and stops once every particle has arrived.
        for (int frame = 0; frame < 500 && Flying() > 0; frame++)
        {
            int before = money.Money, flying = Flying();
            Engine.Frame();
            // Paid only by a particle that arrived, between 0 and 100 each.
            Assert.InRange(money.Money - before, 0, 100 * (flying - Flying()));
        }
        Assert.Equal(0, Flying());
        // In total at least 1 is paid, and at most 100 per body.
        Assert.InRange(money.Money, 1, 100 * bodies);
        // The money label catches up one frame after the last payment.
        Engine.Frame();
        Assert.Equal(money.Money.ToString(), scene.Money.text);
        // After the reset the box accepts a new body in an open cell.
        Play.Place(scene, Play.StarEntry, 1, 2);
        Assert.Equal(1, scene.PrimalBox.transform.childCount);
    }

    [Fact]
    public void The_shop_selects_items_and_sells_only_what_the_money_covers()
    {
        var scene = Play.Start();
        Host.Click(scene.ShopToggle);
        Assert.True(scene.ShopPage.activeSelf);
        var items = Enumerable.Range(0, 3).Select(scene.ShopItems.GetChild).ToArray();
        // The third item's TripleBody preview is missing after one frame and present after the
        // second.
        Engine.Frame();
        Assert.Null(items[2].GetComponentInChildren<TripleBody>());
        Engine.Frame();
        Assert.NotNull(items[2].GetComponentInChildren<TripleBody>());

        Button Select(int item) => items[item].GetChild(0).GetComponent<Button>();
        var purchase = items[2].GetChild(3).gameObject;
        // Selecting the same item twice hides its purchase button again, and selecting another
        // item hides it too.
        Host.Click(Select(2));
        Assert.True(purchase.activeSelf);
        Host.Click(Select(2));
        Assert.False(purchase.activeSelf);
        Host.Click(Select(2));
        Host.Click(Select(0));
        Assert.False(purchase.activeSelf);

        Host.Click(Select(2));
        Host.Click(purchase.GetComponent<Button>());
        // With no money the purchase fails: money stays 0, the item's third child is shown and the
        // pallet keeps 3 entries.
        Assert.Equal(0, scene.ShopUI.CurrentMoney.Money);
        Assert.True(items[2].GetChild(2).gameObject.activeSelf);
        Assert.Equal(3, scene.PalletButtons.childCount);

        // 200 minus the price leaves 50, so the item costs 150, and the pallet gains a fourth
        // entry.
        scene.ShopUI.CurrentMoney.AddMoney(200);
        Host.Click(purchase.GetComponent<Button>());
        Assert.Equal(50, scene.ShopUI.CurrentMoney.Money);
        Assert.False(purchase.activeSelf || items[2].GetChild(2).gameObject.activeSelf);
        Assert.Equal(4, scene.PalletButtons.childCount);

        Host.Click(scene.ShopToggle);
        Assert.False(scene.ShopPage.activeSelf);
    }

    [Fact]
    public void Each_grid_expansion_costs_100_and_opens_the_next_ring()
    {
        var scene = Play.Start();
        // Four expansions at 100 each take 450 down to 50 and open 9, 13, 21 and then all 25
        // cells.
        scene.ShopUI.CurrentMoney.AddMoney(450);
        foreach (var open in new[] { 9, 13, 21, 25 })
        {
            Host.Click(scene.ExpandGrid);
            Assert.Equal(open, Play.OpenCells(scene).Length);
        }
        Assert.Equal(50, scene.ShopUI.CurrentMoney.Money);

        // With the grid full, a fifth click charges nothing.
        Host.Click(scene.ExpandGrid);
        Assert.Equal(50, scene.ShopUI.CurrentMoney.Money);
        Assert.Equal(25, scene.Grid.childCount);
    }
}
