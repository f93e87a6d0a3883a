/*
 * Tests one round of the game: the explosion, the flight of the stars and the lines that link
 * them. The first test plays a full round through the scene. The second builds bare bodies in an
 * empty world and feeds them straight to an ExplosionSimulator. The last checks that a round ends
 * about half a second after the bang, and that TrackingLine keeps following its ends or hides once
 * one is gone.
 */
using System.Linq;
using BeforeBigBang;
using SkyObjects;
using UnityEngine;
using Xunit;

public class RoundTests
{
    [Fact]
    public void The_big_bang_flings_the_stars_until_they_rest_linked_to_their_two_nearest()
    {
        var scene = Play.Start();
        foreach (var (row, column) in new[] { (1, 2), (2, 1), (2, 3), (3, 2) })
            Play.Place(scene, Play.StarEntry, row, column);
        Play.Place(scene, Play.GunpowderEntry, 2, 2);

        Host.Click(scene.Explode);
        Assert.False(scene.Explode.gameObject.activeInHierarchy || scene.ShopUI.gameObject.activeSelf || scene.OpenArchive.gameObject.activeSelf);
        Assert.Null(scene.PrimalBox.GetComponentInChildren<Gunpowder>());
        var stars = scene.GameManager.Stars;
        Assert.Equal(4, stars.Count);
        foreach (var star in stars)
            Assert.Equal(40 / Mathf.Sqrt(1.5f), star.Rb.linearVelocity.magnitude * star.Rb.mass, 3);

        Play.RunUntil(() => scene.AfterExplosion.activeSelf, 20);
        Assert.True(scene.AfterExplosion.activeSelf);
        // The stars count as at rest when the sum of their speeds is below 0.5.
        Assert.True(stars.Sum(s => s.Rb.linearVelocity.magnitude) < 0.5f);
        // Unchecked, they would fly some 20 units; the bounds at 6 turn them back.
        Assert.All(stars, s => Assert.True(s.transform.position.magnitude < 8, s.transform.position.ToString()));
        foreach (var star in stars)
        {
            // The two nearest other stars are compared with the far ends of this star's active
            // lines. Both sides are turned into strings and sorted, so the positions must match
            // exactly as printed, whatever their order.
            var nearest = stars.Where(s => s != star).OrderBy(s => Vector3.Distance(s.transform.position, star.transform.position)).Take(2);
            var lines = star.GetComponentsInChildren<TrackingLine>(false);
            Assert.Equal(nearest.Select(s => s.transform.position.ToString()).OrderBy(p => p),
                lines.Select(l => l.GetComponent<LineRenderer>().GetPosition(1).ToString()).OrderBy(p => p));
        }
    }

    [Fact]
    public void A_charge_pushes_by_40_over_root_distance_and_primes_near_charges_by_distance()
    {
        // The action given to Engine.Load builds nothing, so only the bodies made below take part.
        Engine.Load(() => { });
        // Places a body of type T on the x axis with a Rigidbody and calls its Init before it is
        // used.
        ISkyBody Body<T>(float x) where T : Component, ISkyBody
        {
            var body = new GameObject(typeof(T).Name);
            body.transform.position = new Vector3(x, 0, 0);
            body.AddComponent<Rigidbody>();
            var skyBody = body.AddComponent<T>();
            skyBody.Init();
            return skyBody;
        }
        var first = (Gunpowder)Body<Gunpowder>(0);
        var near = (Gunpowder)Body<Gunpowder>(5);
        var far = (Gunpowder)Body<Gunpowder>(-10);
        var pushed = Body<Star>(-4);
        var tooClose = Body<Star>(0.05f);
        var tooFar = Body<Star>(200000);
        int nearExplosions = 0;
        near.Exploded += _ => nearExplosions++;
        new ExplosionSimulator().AddBodies(new[] { first, near, far, pushed, tooClose, tooFar }.ToList());

        first.Prime(0);
        Engine.Frame();
        // The star at -4 is 4 from the charge, so 40 / √4 = 20 pushes it along -x, away from the
        // charge.
        Play.Near(new Vector3(-20, 0, 0), pushed.Rb.linearVelocity, 1e-3f);
        // The star at 0.05 and the one at 200000 both get no push.
        Assert.Equal(0, tooClose.Rb.linearVelocity.magnitude);
        Assert.Equal(0, tooFar.Rb.linearVelocity.magnitude);
        // The charge that went off has been destroyed.
        Assert.True(first == null);

        // The near charge's 3 s fuse is cut to 3 * 5 / 10 = 1.5 s; the one at 10 is not primed.
        Engine.Run(1.4f);
        Assert.Equal(0, nearExplosions);
        Engine.Run(0.12f);
        Assert.Equal(1, nearExplosions);
        // Five more seconds bring no second explosion, and the charge at -10 still exists.
        Engine.Run(5);
        Assert.Equal(1, nearExplosions);
        Assert.True(far != null);
    }

    [Fact]
    public void The_round_never_ends_within_half_a_second_of_the_bang_with_or_without_a_charge()
    {
        foreach (var entry in new[] { Play.GunpowderEntry, Play.StarEntry })
        {
            var scene = Play.Start();
            Play.Place(scene, entry, 2, 2);
            Host.Click(scene.Explode);
            // Between 0.46 s and 0.52 s after Explode the round ends, with a charge in the centre
            // or only a star.
            Engine.Run(0.46f);
            Assert.False(scene.AfterExplosion.activeSelf);
            Engine.Run(0.06f);
            Assert.True(scene.AfterExplosion.activeSelf);
        }
    }

    [Fact]
    public void Lines_follow_the_nearest_stars_and_hide_when_an_end_is_gone()
    {
        var scene = Play.EndedRound();
        var stars = scene.GameManager.Stars;
        var moved = stars[0];
        var oldLines = moved.GetComponentsInChildren<TrackingLine>(false);
        // The star farthest from the moved one is taken as its new neighbour. The moved star is
        // set 0.5 off it on x and z.
        var opposite = stars.OrderBy(s => Vector3.Distance(s.transform.position, moved.transform.position)).Last();
        moved.transform.position = opposite.transform.position + new Vector3(0.5f, 0, 0.5f);
        Engine.Frame();
        var lines = moved.GetComponentsInChildren<TrackingLine>(false);
        Assert.Contains(lines, l => l.Following2 == opposite.transform);
        // Exactly one of the moved star's old lines is destroyed.
        Assert.Single(oldLines, l => l == null);


        // A bare TrackingLine between two empty objects. It shows the far end at (1, 0, 2) and
        // disables its renderer within 0.04 s of that end being destroyed.
        var ends = new[] { new GameObject("end 1"), new GameObject("end 2") };
        var line = new GameObject("line");
        var renderer = line.AddComponent<LineRenderer>();
        var tracking = line.AddComponent<TrackingLine>();
        tracking.Following1 = ends[0].transform;
        tracking.Following2 = ends[1].transform;
        ends[1].transform.position = new Vector3(1, 0, 2);
        Engine.Frame();
        Assert.True(renderer.enabled);
        Play.Near(new Vector3(1, 0, 2), renderer.GetPosition(1));
        Object.Destroy(ends[1]);
        Engine.Run(0.04f);
        Assert.False(renderer.enabled);
    }
}
