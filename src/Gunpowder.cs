/*
 * A rigidbody-backed explosive that counts down only after it is primed, then raises Exploded once
 * and destroys its own object. Init must run before Rb or AddForce is used, because the rigidbody
 * is fetched there.
 */
using System;
using UnityEngine;
using Random = System.Random;

public class Gunpowder : MonoBehaviour, SkyObjects.ISkyBody
{
    [SerializeField] private float explosionForce = 40f;
    private float cookTime = 3f;
    private bool primed;
    private bool exploded;

    public float ExplosionRadius { get; } = 10f;

    public event Action<Gunpowder> Exploded;

    private Rigidbody rb;
    public Rigidbody Rb => rb;

    public void Prime(float multiplier)
    {
        primed = true;
        // Each priming multiplies the remaining time, so repeated primes keep shortening the fuse.
        cookTime *= multiplier;
    }

    public float CalcExplosionForce(float distance)
    {
        return explosionForce / Mathf.Sqrt(distance);
    }

    public void AddForce(Vector3 force)
    {
        rb.AddForce(force, ForceMode.Impulse);
    }

    private void Explode()
    {
        if (exploded) return;
        exploded = true;
        Exploded?.Invoke(this);
    }

    public void Init()
    {
        rb = GetComponent<Rigidbody>();
    }

    private void Update()
    {
        if (!primed) return;
        if (exploded) return;

        cookTime -= Time.deltaTime;
        if (cookTime <= 0f)
        {
            Explode();
            Destroy(gameObject);
        }
    }
}
