using DigitalRuby.Tween;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Archive
{
    /// <summary>
    /// One shelf entry showing a shrunken captured constellation; its content is placed under
    /// ContentsParent and drawn on the UI stars layer.
    /// </summary>
    public class ArchivedConstellationButton : MonoBehaviour
    {
        public const float SMALL_SCALE = 0.28f;
        public const float BIG_SCALE = 1f;
        private const int UI_STARS_LAYER = 8;

        [SerializeField]
        private Button _clickable;

        [SerializeField]
        private TextMeshProUGUI _constellationName;

        [SerializeField]
        private Transform _contentsParent;

        public string Name { get; private set; }

        public Transform ContentsParent => _contentsParent;

        public Button.ButtonClickedEvent OnClick => _clickable.onClick;

        void Awake()
        {
            _contentsParent.gameObject.layer = UI_STARS_LAYER;
        }
        private void SetLayerAllChildren(Transform root, int layer)
        {
            var children = root.GetComponentsInChildren<Transform>(includeInactive: true);
            foreach (var child in children)
            {
                child.gameObject.layer = layer;
            }
        }

        public void UpdateDisplay(string name, Transform content)
        {
            _constellationName.text = name;
            Name = name;


            // Any earlier content is removed so GetChild(0) on ContentsParent later finds only the
            // new capture.
            foreach (Transform child in _contentsParent.transform)
            {
                Destroy(child.gameObject);
            }
            // false keeps the local transform, which is then reset so the content sits at the
            // parent's origin.
            content.SetParent(_contentsParent, false);
            content.SetLocalPositionAndRotation(Vector3.zero, Quaternion.identity);
            SetGlobalScale(content, Vector3.one * SMALL_SCALE);
            // Applied after parenting so the new content also picks up the layer.
            SetLayerAllChildren(_contentsParent, UI_STARS_LAYER);
        }

        /// <summary>
        /// Fixes the content to move with sprite
        /// </summary>
        /// <remarks>
        /// The constellations are weird sprites that need to have specific pixel measurements.
        /// Having them as the child of the button makes it stupid when placing since it causes it to get weird positioning.
        /// As a result the content is moved to a different parent and managed when placed.
        /// </remarks>
        public void Init()
        {
            // Projects the button's screen position onto the horizontal plane through the world
            // origin and moves the content there.
            Plane dragPlane = new Plane(Vector3.up, Vector3.zero);

            Vector3 screenPos = Camera.main.WorldToScreenPoint(transform.position);
            Ray ray = Camera.main.ScreenPointToRay(screenPos);

            if (dragPlane.Raycast(ray, out float hitDist))
            {
                Vector3 spawnPos = ray.GetPoint(hitDist);
                _contentsParent.position = spawnPos;
            }
            else
            {
                // A ray parallel to the plane or pointing away from it gives no hit, and this
                // throws.
                throw new Exception();
            }
        }

        /// <summary>
        /// Sets localScale so the world scale matches; a zero parent scale axis gives infinity or
        /// NaN.
        /// </summary>
        private void SetGlobalScale(Transform target, Vector3 globalScale)
        {
            Transform parent = target.parent;

            // No parent -> local == global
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
