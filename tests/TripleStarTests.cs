/*
 * Tests the triple star. Its private start state is read by reflection and stepped with
 * RK4Calculator outside the game, and a bought triple star is then followed onto the grid and into
 * a round.
 */
using System.Reflection;
using SkyObjects;
using UnityEngine;
using Xunit;

public class TripleStarTests
{
    [Fact]
    public void The_figure_eight_comes_back_after_one_period_with_zero_momentum()
    {
        var tripleBody = new GameObject("Triple star").AddComponent<TripleBody>();
        T Value<T>(string field) => (T)typeof(TripleBody).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(tripleBody);
        var start = Value<Vector3[]>("positions");
        var (positions, velocities) = (start, Value<Vector3[]>("velocities"));
        var masses = Value<float[]>("masses");

        // 316 steps × 0.02 = 6.32 of simulated time, which should bring each body back to its
        // start within 0.05.
        for (int step = 0; step < 316; step++)
            (positions, velocities) = RK4Calculator.RK4Step(positions, velocities, masses, 1f, 0.02f);

        for (int i = 0; i < 3; i++)
            Play.Near(start[i], positions[i], 0.05f);
        // The sum of mass times velocity stays zero to within 1e-4.
        Play.Near(Vector3.zero, masses[0] * velocities[0] + masses[1] * velocities[1] + masses[2] * velocities[2], 1e-4f);
    }

    [Fact]
    public void A_bought_triple_star_orbits_on_the_grid_and_in_the_round()
    {
        var scene = Play.Start();
        scene.ShopUI.CurrentMoney.AddMoney(150);
        Host.Click(scene.ShopToggle);
        var item = scene.ShopItems.GetChild(2);
        Host.Click(item.GetChild(0).GetComponent<UnityEngine.UI.Button>());
        Host.Click(item.GetChild(3).GetComponent<UnityEngine.UI.Button>());
        // 0.04 s gives the new pallet entry time to build its TripleBody preview.
        Engine.Run(0.04f);
        Assert.NotNull(scene.PalletButtons.GetChild(Play.TripleStarEntry).GetComponentInChildren<TripleBody>());

        Play.Place(scene, Play.TripleStarEntry, 2, 2);
        Play.Place(scene, Play.GunpowderEntry, 1, 2);
        var tripleStar = scene.PrimalBox.GetComponentInChildren<TripleBody>();
        var body = tripleStar.transform.GetChild(0);
        var before = body.localPosition;
        Engine.Run(0.5f);
        // The orbit moves a body more than 0.1 on the grid within 0.5 s, before any explosion.
        Assert.True(Vector3.Distance(before, body.localPosition) > 0.1f);

        Host.Click(scene.Explode);
        var star = Assert.Single(scene.GameManager.Stars);
        // After the bang, the triple star's Star component is the only star in the round.
        Assert.Same(tripleStar.GetComponent<Star>(), star);
        Assert.True(star.Rb.linearVelocity.magnitude > 0);
    }
}
