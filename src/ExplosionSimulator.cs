/*
 * Tracks the stars and gunpowder passed to AddBodies and reacts when any registered gunpowder
 * raises Exploded. An explosion pushes tracked bodies away from the blast and primes nearby
 * gunpowder with a shorter fuse, which can chain further explosions. The exploded gunpowder is
 * then unsubscribed and removed.
 */
using System.Collections.Generic;
using SkyObjects;
using UnityEngine;

public class ExplosionSimulator
{
    private readonly List<Star> stars = new List<Star>();
    private readonly List<Gunpowder> gunpowders = new List<Gunpowder>();

    public IReadOnlyList<Star> Stars => stars;

    private void AddStar(Star star)
    {
        stars.Add(star);
    }

    private void AddGunpowder(Gunpowder gunpowder)
    {
        gunpowders.Add(gunpowder);
        // Only gunpowder is subscribed; stars are collected only as targets to push.
        gunpowder.Exploded += Explode;
    }

    private void RemoveStar(Star star)
    {
        stars.Remove(star);
    }

    private void RemoveGunpowder(Gunpowder gunpowder)
    {
        gunpowders.Remove(gunpowder);
        gunpowder.Exploded -= Explode;
    }

    public void AddBodies(List<ISkyBody> bodies)
    {
        foreach (var body in bodies)
        {
            if (body is Star star)
                AddStar(star);
            else if (body is Gunpowder gunpowder)
                AddGunpowder(gunpowder);
        }
    }

    private void Explode(Gunpowder gunpowder)
    {
        // The exploding gunpowder is still in its own list here, but its zero distance to itself
        // is skipped by the 0.1 check below.
        List<ISkyBody> bodies = new List<ISkyBody>();
        bodies.AddRange(stars);
        bodies.AddRange(gunpowders);
        
        
        foreach (var skyBody in bodies)
        {
            float distance = Vector3.Distance(gunpowder.Rb.position, skyBody.Rb.position);
            if (distance < 0.1f) continue;
            
            // Force falls with the square root of distance, so at distance 4 the default force of
            // 40 gives 20.
            float force = gunpowder.CalcExplosionForce(distance);
            
            if (force <= 0.1f) continue;

            Vector3 dirNormal = (skyBody.Rb.position - gunpowder.transform.position).normalized;
            skyBody.AddForce(dirNormal * force);
        }

        foreach (var neighbor in gunpowders)
        {
            if (neighbor == gunpowder) continue;
            float distance = Vector3.Distance(gunpowder.Rb.position, neighbor.Rb.position);
            if (distance >= gunpowder.ExplosionRadius) continue;
            // Closer neighbours get a smaller multiplier and so a shorter fuse: at distance 5
            // within radius 10, the remaining cook time is halved.
            float multiplier = distance / gunpowder.ExplosionRadius;
            neighbor.Prime(multiplier);
        }
        
        RemoveGunpowder(gunpowder);
    }

    public void Reset()
    {
        stars.Clear();
        gunpowders.Clear();
    }
}
