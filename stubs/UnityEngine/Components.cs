// A stand-in for Unity, not Unity: physics bodies, the camera, lines, assets and attributes.
using System;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode
    {
        Impulse,
    }

    /// <summary>No gravity and no collisions: each step the damping slows the velocity and the body moves by it.</summary>
    public class Rigidbody : Component
    {
        public float mass = 1;
        public float linearDamping;

        public Vector3 linearVelocity { get; set; }

        public Vector3 position => transform.position;

        public void AddForce(Vector3 force, ForceMode mode) => linearVelocity += force / mass;

        internal void Step(float deltaTime)
        {
            if (linearVelocity.magnitude == 0)
                return;
            linearVelocity *= 1f / (1f + linearDamping * deltaTime);
            transform.position += linearVelocity * deltaTime;
        }
    }

    /// <summary>A plain top-down orthographic camera looking down -Y: a screen point (x, y) lies over the world's (x, z).</summary>
    public class Camera : Behaviour
    {
        public int cullingMask = -1;

        /// <summary>
        /// Takes the first enabled camera. Unity's Camera.main takes the enabled camera tagged
        /// MainCamera, and gives null when there is none.
        /// </summary>
        public static Camera main => Engine.Live<Camera>().FirstOrDefault(c => c.enabled);

        /// <summary>
        /// Gives world units from the camera with the depth as z. Unity's gives pixels.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var eye = transform.position;
            return new Vector3(position.x - eye.x, position.z - eye.z, eye.y - position.y);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            var eye = transform.position;
            return new Ray(new Vector3(eye.x + position.x, eye.y, eye.z + position.y), new Vector3(0, -1, 0));
        }
    }

    public class LineRenderer : Component
    {
        public bool enabled = true;
        [SerializeField] private Vector3[] m_Positions = new Vector3[0];

        public int positionCount => m_Positions.Length;

        public Vector3 GetPosition(int index) => m_Positions[index];

        /// <summary>
        /// Takes its count from the array. In Unity, positionCount must be set first and is kept.
        /// </summary>
        public void SetPositions(Vector3[] positions) => m_Positions = (Vector3[])positions.Clone();
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenu : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
    }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class FormerlySerializedAsAttribute : Attribute
    {
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private readonly System.Collections.Generic.List<UnityAction> listeners = new System.Collections.Generic.List<UnityAction>();

        public void AddListener(UnityAction call) => listeners.Add(call);

        public void RemoveListener(UnityAction call) => listeners.Remove(call);

        public void RemoveAllListeners() => listeners.Clear();

        public void Invoke()
        {
            foreach (var listener in listeners.ToArray())
                listener();
        }
    }
}

namespace UnityEngine.UI
{
    /// <summary>A click reaches it through the host, only while it is active in the hierarchy.</summary>
    public class Button : Behaviour
    {
        public class ButtonClickedEvent : Events.UnityEvent
        {
        }

        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();
    }

    public class GridLayoutGroup : Behaviour
    {
        public int constraintCount;
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Behaviour
    {
        public string text = "";
    }

    public class TMP_InputField : UnityEngine.Behaviour
    {
        /// <summary>
        /// Setting text here raises no event, unlike TextMesh Pro, whose setter sends
        /// onValueChanged.
        /// </summary>
        public string text = "";
    }
}
