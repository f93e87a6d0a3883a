/*
 * Builds a 5x5 grid of UI buttons so the player can place or clear bodies on a PrimalBox, one cell
 * at a time. Init rebuilds every button from scratch. A cell whose squared distance from the
 * centre cell (2,2) exceeds the current range limit gets a copy of the locked button. Every other
 * cell gets a place button that calls OnClick with its row and column. OnClick asks the Pallet for
 * its selection and adds that body, or clears the cell when the selection is null, so SetBox must
 * be called before any click.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace BeforeBigBang
{
    public class BodyPlacer : MonoBehaviour
    {
        [SerializeField] private GridLayoutGroup gridLayout;
        [SerializeField] private GameObject container;
        [SerializeField] private Button placeButtonPrefab;
        [SerializeField] private Button LockedButton;

        [SerializeField] private Pallet pallet;
        private PrimalBox primalBox;

        private int gridSize = 5;

        /// <summary>
        /// Squared-radius limit for each range level. At level 0 (limit 1) the centre and its four
        /// neighbours are open. Limit 2 adds the diagonals, giving a full 3x3 block.
        /// </summary>
        private int[] squareRanges = { 1, 2, 4, 5, 9 };
        private int rangeLevel = 0;

        private List<GameObject> buttons = new List<GameObject>();

        public void IncreaseRange()
        {
            // Stops at the last level so rangeLevel never indexes past squareRanges. Calls made at
            // the top level do nothing and do not rebuild the grid.
            if (rangeLevel < squareRanges.Length - 1)
            {
                rangeLevel += 1;
                Init();
            }
        }

        public void Init()
        {
            var squareRange = squareRanges[rangeLevel];

            gridLayout.constraintCount = gridSize;

            // Destroys the previous build's buttons so repeated Init calls don't stack a second
            // grid into the container.
            foreach (var button in buttons)
            {
                Destroy(button);
            }

            buttons.Clear();

            // Hides the templates themselves; each copy is activated on its own below.
            placeButtonPrefab.gameObject.SetActive(false);
            LockedButton.gameObject.SetActive(false);

            for (int i = 0; i < gridSize; i++)
            {
                for (int j = 0; j < gridSize; j++)
                {
                    // Copies the loop counters for the click closure; otherwise every listener
                    // would share the counters and see their final values.
                    var rowId = i;
                    var colId = j;

                    // Example: cell (0,2) gives 4 + 0 = 4, so it stays locked at limits 1 and 2
                    // and opens at level 2, where the limit is 4.
                    var xSquared = (i - 2) * (i - 2);
                    var zSquared = (2 - j) * (2 - j);

                    Button button;

                    if (xSquared + zSquared > squareRange)
                    {
                        button = Instantiate(LockedButton, container.transform);
                    }
                    else
                    {
                        button = Instantiate(placeButtonPrefab, container.transform);
                        button.onClick.AddListener(() => { OnClick(rowId, colId); });
                    }

                    buttons.Add(button.gameObject);
                    button.gameObject.SetActive(true);
                }
            }
        }


        private void OnClick(int x, int y)
        {
            // A null selection acts as erase mode; Pallet's first button always selects null.
            var body = pallet.GetSelectedBody();
            if (body != null)
            {
                primalBox.AddToGrid(body, x, y);
            }
            else
            {
                primalBox.RemoveFromGrid(x, y);
            }
        }

        public void SetBox(PrimalBox primalBox)
        {
            this.primalBox = primalBox;
        }
    }
}
