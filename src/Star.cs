/*
 * A rigidbody-backed sky body that takes impulse forces and gets its id from a static counter
 * shared by all stars, which increases with each Awake.
 */
using SkyObjects;
using UnityEngine;

public class Star : MonoBehaviour, ISkyBody
{
    private static int _idCount = 0;

    private Rigidbody rb;
    private int _id;
    public Rigidbody Rb => rb;
    public int Id => _id;

    private void Awake()
    {
        _id = _idCount++;
    }

    public void AddForce(Vector3 force)
    {
        rb.AddForce(force, ForceMode.Impulse);
    }

    public void Init()
    {
        rb = GetComponent<Rigidbody>();
    }
}
