using UnityEngine;

namespace BeforeBigBang
{
    /// <summary>
    /// Keeps a flying body inside the box: beyond the bound from the box's centre on x or z, a body
    /// still moving outward on that axis has that part of its velocity reversed. It acts through the
    /// velocity alone, so a body at rest is never moved.
    /// </summary>
    public class BoundaryChecker : MonoBehaviour
    {
        private const float BOUND = 6f;

        private Rigidbody rb;

        private void Awake()
        {
            rb = GetComponent<Rigidbody>();
        }

        private void FixedUpdate()
        {
            // The body is a child of the box, so its local position is its offset from the centre.
            var offset = transform.localPosition;
            var velocity = rb.linearVelocity;
            if (System.Math.Abs(offset.x) > BOUND && offset.x * velocity.x > 0)
            {
                velocity.x = -velocity.x;
            }
            if (System.Math.Abs(offset.z) > BOUND && offset.z * velocity.z > 0)
            {
                velocity.z = -velocity.z;
            }
            rb.linearVelocity = velocity;
        }
    }
}
