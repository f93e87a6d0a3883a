/*
 * Holds a 5 by 5 grid of sky bodies that are placed before the explosion. AddToGrid instantiates a
 * prefab at a cell and checks that it is an ISkyBody. It then parents the body's Rigidbody under
 * this box, randomizes its size and mass, and records it in both the grid and the list. Bang
 * passes the list to the ExplosionSimulator and primes a Gunpowder child. Reset clears the
 * simulator and the list and destroys every child, optionally leaving scattered particles behind.
 * InitGrid must run before any grid call, because the grid is null until then.
 */
using SkyObjects;
using UnityEngine;

namespace BeforeBigBang
{
    public class PrimalBox : MonoBehaviour
    {
        [SerializeField]
        private ParticleMove ScatteredParticles;
        public readonly ExplosionSimulator ExplosionSimulator = new ExplosionSimulator();
        private ISkyBody[][] grid;
        private readonly System.Collections.Generic.List<ISkyBody> skyBodies = new System.Collections.Generic.List<ISkyBody>();
        private float gridSpacing = 1.5f;

        public void InitGrid()
        {
            grid = new ISkyBody[5][];
            for (int i = 0; i < 5; i++)
                grid[i] = new ISkyBody[5];
        }

        public void AddToGrid(GameObject skyObj, int x, int y)
        {
            // Any existing occupant is removed first, so a null skyObj simply clears the cell.
            RemoveFromGrid(x, y);
            if (skyObj == null)
                return;

            Debug.Log("Adding to grid at " + x + ", " + y);

            // With a spacing of 1.5 and 5 columns, halfWidth is 3. Row x moves along negative z
            // and column y along positive x, so cell (0,0) sits at (-3,0,3), cell (2,2) at the
            // origin and cell (4,4) at (3,0,-3).
            float halfWidth = gridSpacing * (grid.Length - 1) / 2;
            Vector3 pos = new Vector3(-halfWidth, 0, halfWidth) + new Vector3(y * gridSpacing, 0, -x * gridSpacing);
            Debug.Log("Placing at " + pos);

            GameObject selected = Instantiate(skyObj, pos, Quaternion.identity);
            selected.AddComponent<BoundaryChecker>();
            ConnectToClosestStars connection = selected.GetComponent<ConnectToClosestStars>();
            if (connection != null)
                connection.enabled = true;

            // If the prefab has no ISkyBody, the instance is destroyed and the cell stays empty,
            // because it was already cleared.
            ISkyBody body = selected.GetComponent(typeof(ISkyBody)) as ISkyBody;
            if (body == null)
            {
                Destroy(selected);
                Debug.LogError("Selected object is not a sky body");
                return;
            }

            body.Init();
            grid[x][y] = body;
            // Parenting under the box lets Reset find and destroy every placed body.
            body.Rb.transform.SetParent(transform);
            RandomizeStar(body.Rb);
            skyBodies.Add(body);
        }

        public void RemoveFromGrid(int x, int y)
        {
            if (grid[x][y] == null)
                return;

            skyBodies.Remove(grid[x][y]);
            Destroy(grid[x][y].Rb.gameObject);
            grid[x][y] = null;
        }

        public void Bang()
        {
            ExplosionSimulator.AddBodies(skyBodies);
            // Primes only the first Gunpowder found under the box, and does nothing if there is
            // none.
            GetComponentInChildren<Gunpowder>()?.Prime(0);
        }

        public System.Collections.Generic.List<ParticleMove> Reset(bool isScatter)
        {
            System.Collections.Generic.List<ParticleMove> particles = new System.Collections.Generic.List<ParticleMove>();
            ExplosionSimulator.Reset();
            skyBodies.Clear();
            foreach (Transform child in transform)
            {
                if (isScatter)
                {
                    particles.Add(Instantiate(ScatteredParticles, child.position, Quaternion.identity));
                }
                // Destroy is deferred until the end of the frame, so destroying while iterating
                // children does not disturb the loop.
                Destroy(child.gameObject);
            }
            return particles;
        }

        void RandomizeStar(Rigidbody body)
        {
            float scale = GameControl.GameManager.RandomNormal(100, 10) / 100f;
            body.transform.localScale *= scale;
            // Mass scales with the cube of the size factor, so density stays the same; for
            // example, a scale of 1.1 multiplies mass by 1.331.
            body.mass = Mathf.Pow(scale, 3f) * body.mass;
        }
    }
}
