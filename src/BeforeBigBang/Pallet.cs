/*
 * Keeps the palette of placeable bodies as buttons and remembers which one the player picked last.
 * RefreshPallet destroys the old buttons, then adds an empty entry first, followed by one button
 * per body. Each button's click stores its body as the selection, which GetSelectedBody returns to
 * BodyPlacer. Each body button also spawns a 3D preview of its body on the ground plane under the
 * button. Init only hides the template button.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


namespace BeforeBigBang
{
    public class Pallet : MonoBehaviour
    {
        [SerializeField] private GameObject gunpowder;
        [SerializeField] private GameObject container;
        [SerializeField] private Button buttonPrefab;

        /// <summary>
        /// Starts null, so clicks on the grid erase until a body is picked.
        /// </summary>
        private GameObject selectedBody;
        private List<GameObject> buttons = new List<GameObject>();

        public void Init()
        {
            buttonPrefab.gameObject.SetActive(false);
        }

        public void RefreshPallet(List<GameObject> bodies)
        {
            foreach (var button in buttons)
            {
                Destroy(button);
            }
            buttons.Clear();

            // The null entry selects nothing, which BodyPlacer treats as removing a body from the
            // grid.
            AddPallet(null);

            foreach (var body in bodies)
            {
                AddPallet(body);
            }
        }

        public void AddPallet(GameObject body)
        {
            // Runs as a coroutine so the preview can wait a few frames before reading the button's
            // position.
            StartCoroutine(AddButton(body));
        }

        private IEnumerator AddButton(GameObject body)
        {
            Button button = Instantiate(buttonPrefab, container.transform);
            button.onClick.AddListener(() => { SetSelectedBody(body); });

            button.gameObject.SetActive(true);
            buttons.Add(button.gameObject);

            // The empty entry gets a button but no preview.
            if (body == null)
            {
                yield break;
            }

            // Waits two frames before reading the button's position, which gives the UI layout
            // time to place the new button.
            yield return 0;
            yield return 0;

            var groundPlane = new Plane(Vector3.up, Vector3.zero);
            // Treats the button's transform position as a screen point and casts a ray through it
            // onto the y = 0 plane.
            var ray = Camera.main.ScreenPointToRay(button.transform.position);

            if (groundPlane.Raycast(ray, out float distance))
            {
                var targetPoint = ray.GetPoint(distance);

                var preview = Instantiate(body, targetPoint, Quaternion.identity);
                // Parents the preview to the button, so destroying the button in RefreshPallet
                // also removes the preview.
                preview.transform.SetParent(button.transform);
            }
        }

        private void SetSelectedBody(GameObject body)
        {
            selectedBody = body;
        }

        public GameObject GetSelectedBody()
        {
            return selectedBody;
        }
    }
}
