/*
 * Animates a three-body orbit. On each physics tick it advances the stored positions and
 * velocities by one RK4 step of 0.02 and copies the positions into the listed transforms' local
 * positions. The state lives in these arrays and not in the transforms, so any outside change to
 * the transforms is overwritten on the next tick.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SkyObjects
{
    public class TripleBody : MonoBehaviour
    {
        [SerializeField] private List<Transform> bodies;

        /// <summary>
        /// Bodies start on a line at x = -1, 1 and 0. With equal masses the centre of mass sits at
        /// the origin.
        /// </summary>
        private Vector3[] positions =
        {
            new Vector3(-1, 0, 0), new Vector3(1, 0, 0), new Vector3(0, 0, 0)
        };

        /// <summary>
        /// The first two velocities are equal and the third is -2 times them, so total momentum is
        /// zero and the centre of mass stays still.
        /// </summary>
        private Vector3[] velocities =
        {
            new Vector3(0.3471169f, 0, 0.5327249f),
            new Vector3(0.3471169f, 0, 0.5327249f),
            new Vector3(-0.6942338f, 0, -1.0654498f),
        }; // Initial velocity

        private float[] masses = { 1f, 1f, 1f };
        private float G = 1f; // Simplified gravitational constant
        /// <summary>
        /// Fixed step per tick, so how fast the orbit plays depends on the physics tick rate.
        /// </summary>
        private float dt = 0.02f; // Time step


        private void FixedUpdate()
        {
            var (newPositions, newVelocities) = RK4Calculator.RK4Step(positions, velocities, masses, G, dt);

            positions = newPositions;
            velocities = newVelocities;

            UpdatePositions();
        }

        // Update the GameObject positions in Unity
        private void UpdatePositions()
        {
            // Transform i takes state i, so the list order must match the order of the positions
            // above.
            for (int i = 0; i < bodies.Count; i++)
            {
                bodies[i].localPosition = positions[i];
            }
        }
    }
}
