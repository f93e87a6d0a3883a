/*
 * Runs the archive screen, which lists captured constellations as buttons and lets the player
 * enlarge one for inspection. Open and Close switch the game manager's view mode and show or hide
 * the page. AddItem creates a button, hands it the captured transform and runs its Init two frames
 * later. StartInspecting moves the button's first content child under the inspect parent and
 * tweens it to the world origin at BIG_SCALE. StartListView tweens it back into the button at
 * SMALL_SCALE. The _state field decides whether the back button leaves inspection or closes the
 * page.
 */
using DigitalRuby.Tween;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Archive
{
    enum ArchiveUIState
    {
        ListView, Inspecting
    }

#nullable enable
    public class ArchiveUI : MonoBehaviour
    {
        [SerializeField]
        private Button _openArchiveButton;
        [SerializeField]
        private Button _goBackButton;

        [SerializeField]
        private ArchivedConstellationButton _archivedConstellationButtonPrefab;

        [SerializeField]
        private Transform _archivedListContainer;

        [SerializeField]
        private GameObject _archivedPage;

        [SerializeField]
        private Transform _inspectParent;

        [SerializeField]
        private TextMeshProUGUI _nameLabel;



        /// <summary>
        /// ListView is the first enum member, so the default already equals it; Awake sets it
        /// again.
        /// </summary>
        private ArchiveUIState _state = default;
        /// <summary>
        /// Both inspect fields are set together by StartInspecting and cleared together by
        /// StartListView, so they are non-null exactly while _state is Inspecting.
        /// </summary>
        private ArchivedConstellationButton? _currentInspectButton;
        private Transform? _currentInspectContents;

        /// <summary>
        /// Awake runs before Start, so the listeners exist before Start hides the page.
        /// </summary>
        void Awake()
        {
            _openArchiveButton.onClick.AddListener(Open);
            _goBackButton.onClick.AddListener(GoBack);

            _state = ArchiveUIState.ListView;
        }

        /// <summary>
        /// From the list the back button closes the archive; while inspecting it only returns to
        /// the list.
        /// </summary>
        private void GoBack()
        {
            switch (_state)
            {
                case ArchiveUIState.ListView:
                    Close();
                    break;
                case ArchiveUIState.Inspecting:
                    StartListView();
                    break;
            }
        }

        /// <summary>
        /// Hides the page at startup and puts the game manager in main view mode.
        /// </summary>
        void Start()
        {
            Close();
        }

        private void Open()
        {
            GameControl.GameManager.Instance.ArchiveViewMode();
            _archivedPage.SetActive(true);

            // Button positions are recomputed each time the page opens, because Init projects each
            // button through the main camera.
            RecalculatePositions();
        }

        private void RecalculatePositions()
        {
            foreach (var item in GetComponentsInChildren<ArchivedConstellationButton>(_archivedListContainer))
                StartCoroutine(DelayedInit(item));
        }

        private void Close()
        {
            GameControl.GameManager.Instance.MainViewMode();
            _archivedPage.SetActive(false);
        }

        /// <summary>
        /// The captured transform is reparented into the new button by UpdateDisplay. Each button's
        /// click starts inspection of that specific button, because the lambda captures it.
        /// </summary>
        public void AddItem(string name, Transform captured)
        {
            ArchivedConstellationButton item = Instantiate(_archivedConstellationButtonPrefab, _archivedListContainer);
            item.OnClick.AddListener(() => StartInspecting(item));
            item.UpdateDisplay(name, captured);
            StartCoroutine(DelayedInit(item));
        }

        /// <summary>
        /// Delays the initalization for 2 frames
        /// </summary>
        /// <remarks>
        /// Initializing immediately gives the spawned prefabs an incorrect position on the x and y axis, pushing the content out of the shelf.
        /// </remarks>
        /// <param name="item"></param>
        /// <returns></returns>
        private System.Collections.IEnumerator DelayedInit(ArchivedConstellationButton item)
        {
            yield return 0; // wait one frame
            yield return 0; // wait another frame

            item.Init();
        }

        private void StartListView()
        {
            if (_state == ArchiveUIState.Inspecting)
            {
                // Relies on StartInspecting having stored the contents; this branch only runs in
                // the Inspecting state.
                Transform target = _currentInspectContents!;
                void onUpdate(ITween<Vector3> t)
                {
                    target.transform.localPosition = t.CurrentValue;
                }

                void onUpdateSize(ITween<Vector3> t)
                {
                    SetGlobalScale(target, t.CurrentValue);
                }

                string key = "MoveCaptured: " + target.GetInstanceID();

                // worldPositionStays keeps the object where it is on screen, so the tween starts
                // from its current local position and eases back to the button's local origin.
                target.SetParent(_currentInspectButton!.ContentsParent, true);

                target.gameObject.Tween(key, target.localPosition, Vector3.zero, 2.0f, TweenScaleFunctions.CubicEaseOut, onUpdate);

                string key2 = "ScaleCaptured: " + target.GetInstanceID();
                // Scale is tweened in world terms and turned into local scale each frame, so the
                // result does not depend on the new parent's scale.
                target.gameObject.Tween(key2, target.lossyScale, Vector3.one * ArchivedConstellationButton.SMALL_SCALE, 2.0f, TweenScaleFunctions.CubicEaseOut, onUpdateSize);
            }
            _nameLabel.text = "Archive";



            // The state is reset and the list shown even when nothing was being inspected.
            _state = ArchiveUIState.ListView;
            _archivedListContainer.gameObject.SetActive(true);

            _currentInspectButton = null;
            _currentInspectContents = null;
        }

        private void StartInspecting(ArchivedConstellationButton item)
        {

            _state = ArchiveUIState.Inspecting;

            _archivedListContainer.gameObject.SetActive(false);
            _nameLabel.text = item.Name;


            // Requires the button's ContentsParent to have at least one child; the first one is
            // taken as the captured constellation.
            Transform captured = item.ContentsParent.GetChild(0);

            captured.SetParent(_inspectParent, true);

            void onUpdate(ITween<Vector3> t)
            {
                captured.transform.position = t.CurrentValue;
            }

            void onUpdateSize(ITween<Vector3> t)
            {
                SetGlobalScale(captured, t.CurrentValue);
            }

            string key = "MoveCaptured: " + captured.GetInstanceID();
            // This tween moves the world position to the origin, unlike the return tween, which
            // moves the local position.
            captured.gameObject.Tween(key, captured.position, Vector3.zero, 2.0f, TweenScaleFunctions.CubicEaseOut, onUpdate);


            string key2 = "ScaleCaptured: " + captured.GetInstanceID();
            captured.gameObject.Tween(key2, captured.lossyScale, Vector3.one * ArchivedConstellationButton.BIG_SCALE, 2.0f, TweenScaleFunctions.CubicEaseOut, onUpdateSize);

            _currentInspectButton = item;
            _currentInspectContents = captured;

        }

        /// <summary>
        /// Converts a desired world scale into a local scale by dividing by the parent's lossyScale
        /// per axis. For example, a parent at 0.5 and a target of 0.28 gives a local scale of 0.56.
        /// A zero component in the parent's scale makes that axis infinite.
        /// </summary>
        private void SetGlobalScale(Transform target, Vector3 globalScale)
        {
            Transform parent = target.parent;

            // No parent → local == global
            if (parent == null)
            {
                target.localScale = globalScale;
                return;
            }

            Vector3 parentScale = parent.lossyScale;

            target.localScale = new Vector3(
                globalScale.x / parentScale.x,
                globalScale.y / parentScale.y,
                globalScale.z / parentScale.z
            );
        }
    }
}
