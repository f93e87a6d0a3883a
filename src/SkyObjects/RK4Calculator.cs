/*
 * Advances an n-body gravity system by one fourth-order Runge–Kutta step. RK4Step evaluates four
 * stages. Each stage takes every body's velocity and gravitational acceleration at a trial state,
 * shifted from the start by the previous stage's slopes: half a step for k2 and k3, a full step
 * for k4. It then combines the stages with weights 1, 2, 2, 1 divided by 6. ComputeAcceleration
 * sums the inverse-square pull of every other body. The inputs are only read, and new arrays are
 * returned.
 */
using UnityEngine;

namespace SkyObjects
{
    public class RK4Calculator
    {
        public static (Vector3[], Vector3[]) RK4Step(Vector3[] pos, Vector3[] vel, float[] mass, float grav, float dt)
        {
            // n comes from pos, so vel and mass need at least n entries.
            int n = pos.Length;
    
            // 1. RK4 calculation for new position and velocity
            Vector3[] k1_v, k1_a, k2_v, k2_a, k3_v, k3_a, k4_v, k4_a;
            Vector3[] newPos = new Vector3[n], newVel = new Vector3[n];

            // k1
            k1_v = new Vector3[n]; k1_a = new Vector3[n];
            for (int i = 0; i < n; i++) {
                // Stage 1 slopes come from the start state itself.
                k1_v[i] = vel[i];
                k1_a[i] = ComputeAcceleration(i, pos, mass, grav);
            }

            // k2
            k2_v = new Vector3[n]; k2_a = new Vector3[n];
            for (int i = 0; i < n; i++) {
                // Trial state for stage 2: every body is moved half a step along k1's velocities
                // and accelerations. Body i's acceleration is then taken at those shifted
                // positions.
                var posTemp = new Vector3[n];
                var velTemp = new Vector3[n];
                for (int j = 0; j < n; j++) {
                    posTemp[j] = pos[j] + k1_v[j] * (dt / 2f);
                    velTemp[j] = vel[j] + k1_a[j] * (dt / 2f);
                }
                // The stage velocity is the trial velocity vel + k1_a·dt/2.
                k2_v[i] = velTemp[i];
                k2_a[i] = ComputeAcceleration(i, posTemp, mass, grav);
            }

            // k3
            k3_v = new Vector3[n]; k3_a = new Vector3[n];
            for (int i = 0; i < n; i++) {
                var posTemp = new Vector3[n];
                var velTemp = new Vector3[n];
                for (int j = 0; j < n; j++) {
                    // Stage 3 repeats the half step, using k2's slopes in place of k1's.
                    posTemp[j] = pos[j] + k2_v[j] * (dt / 2f);
                    velTemp[j] = vel[j] + k2_a[j] * (dt / 2f);
                }
                k3_v[i] = velTemp[i];
                k3_a[i] = ComputeAcceleration(i, posTemp, mass, grav);
            }

            // k4
            k4_v = new Vector3[n]; k4_a = new Vector3[n];
            for (int i = 0; i < n; i++) {
                var posTemp = new Vector3[n];
                var velTemp = new Vector3[n];
                for (int j = 0; j < n; j++) {
                    // Stage 4 uses a full dt step along k3's slopes.
                    posTemp[j] = pos[j] + k3_v[j] * dt;
                    velTemp[j] = vel[j] + k3_a[j] * dt;
                }
                k4_v[i] = velTemp[i];
                k4_a[i] = ComputeAcceleration(i, posTemp, mass, grav);
            }

            // Update positions and velocities using RK4 formula
            for (int i = 0; i < n; i++)
            {
                // Weighted average of the four slopes. For example, if all four stage velocities
                // equal v, newPos = pos + dt·v.
                newPos[i] = pos[i] + (dt / 6f) * (k1_v[i] + 2 * k2_v[i] + 2 * k3_v[i] + k4_v[i]);
                newVel[i] = vel[i] + (dt / 6f) * (k1_a[i] + 2 * k2_a[i] + 2 * k3_a[i] + k4_a[i]);
            }

            return (newPos, newVel);
        }


        // Compute gravitational acceleration on body 'i' due to all other bodies
        private static Vector3 ComputeAcceleration(int i, Vector3[] pos, float[] mass, float grav)
        {
            // Adds grav·mass[j]/d² along the unit direction toward j. With G = 1, mass 1 and
            // distance 2, each pull has magnitude 0.25. Two bodies at exactly the same point exert
            // no pull on each other.
            Vector3 accel = Vector3.zero;
            for (int j = 0; j < pos.Length; j++)
            {
                if (i == j) continue;
                Vector3 direction = pos[j] - pos[i];
                float distance = direction.magnitude;
                if (distance > 0)
                {
                    // use inverse square gravitational law scaled by your gravitational constant G
                    accel += grav * mass[j] / (distance * distance) * direction.normalized;
                }
            }
            return accel;
        }

    }
}
