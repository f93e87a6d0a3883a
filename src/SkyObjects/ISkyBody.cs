/*
 * A sky object that exposes its Rigidbody, an Init step and force application.
 */
using UnityEngine;

namespace SkyObjects
{
    public interface ISkyBody
    {
        public Rigidbody Rb { get; }
        public void Init();
        public void AddForce(Vector3 force);
    }
}
