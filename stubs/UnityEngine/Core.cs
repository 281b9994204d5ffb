// Stand-in for the Unity engine, not the engine: objects, components, the hierarchy, coroutines,
// game time and input, with only the members the scripts call and a host needs to drive them.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        private static readonly List<Object> _live = new List<Object>();

        public Object()
        {
            _live.Add(this);
        }

        public string name { get; set; }

        /// <summary>
        /// The first live object of that type, in the order they were created.
        /// </summary>
        public static T FindObjectOfType<T>() where T : Object
        {
            return _live.OfType<T>().FirstOrDefault();
        }

        /// <summary>
        /// Stand-in only: what loading a new scene does to the old one's objects and coroutines.
        /// </summary>
        public static void DestroyAll()
        {
            _live.Clear();
            MonoBehaviour.Running.Clear();
        }
    }

    public class GameObject : Object
    {
        private readonly List<Component> _components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
        }

        public string tag { get; set; } = "Untagged";
        public Transform transform { get; }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            _components.Add(component);
            return component;
        }

        public T GetComponent<T>()
        {
            return _components.OfType<T>().FirstOrDefault();
        }

        internal IEnumerable<T> GetComponentsInChildren<T>()
        {
            return _components.OfType<T>().Concat(transform.Children.SelectMany(child => child.gameObject.GetComponentsInChildren<T>()));
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        /// <summary>
        /// The object's own components, then its descendants' in hierarchy order.
        /// </summary>
        public T[] GetComponentsInChildren<T>()
        {
            return gameObject.GetComponentsInChildren<T>().ToArray();
        }
    }

    /// <summary>
    /// Positions are world positions and stay as set; a parent does not move its children.
    /// </summary>
    public class Transform : Component
    {
        private Transform _parent;

        internal List<Transform> Children { get; } = new List<Transform>();
        public Vector3 position { get; set; }
        public Quaternion rotation { get; set; } = Quaternion.identity;
        public Vector3 localEulerAngles { get; set; }

        public Transform parent
        {
            get => _parent;
            set
            {
                _parent?.Children.Remove(this);
                _parent = value;
                _parent?.Children.Add(this);
            }
        }
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal static List<IEnumerator> Running { get; } = new List<IEnumerator>();

        /// <summary>
        /// Runs the routine up to its first yield; Time.Advance resumes it.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine.MoveNext())
            {
                Running.Add(routine);
            }
            return new Coroutine(routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            Running.Remove(routine.Routine);
        }
    }

    public class Coroutine
    {
        internal Coroutine(IEnumerator routine)
        {
            Routine = routine;
        }

        internal IEnumerator Routine { get; }
    }

    public class WaitForSeconds
    {
        public WaitForSeconds(float seconds)
        {
            Until = Time.Milliseconds + (long)System.Math.Round(seconds * 1000);
        }

        internal long Until { get; }
    }

    /// <summary>
    /// Game time moves only when the host advances it; it is kept in whole milliseconds so that
    /// fixed steps add up exactly.
    /// </summary>
    public static class Time
    {
        public const float fixedDeltaTime = 0.02f;

        internal static long Milliseconds { get; private set; }

        /// <summary>
        /// Stand-in only: advances game time, then resumes the coroutines whose wait is over.
        /// </summary>
        public static void Advance(float seconds)
        {
            Milliseconds += (long)System.Math.Round(seconds * 1000);
            foreach (IEnumerator routine in MonoBehaviour.Running.ToArray())
            {
                bool waiting = routine.Current is WaitForSeconds wait && wait.Until > Milliseconds;
                if (!waiting && MonoBehaviour.Running.Contains(routine) && !routine.MoveNext())
                {
                    MonoBehaviour.Running.Remove(routine);
                }
            }
        }
    }

    public enum KeyCode { F, Escape };

    /// <summary>
    /// Keys and axes are what the host sets: a pressed key is down until EndFrame and held until
    /// ReleaseKeys.
    /// </summary>
    public static class Input
    {
        private static readonly HashSet<KeyCode> _down = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> _held = new HashSet<KeyCode>();
        private static readonly Dictionary<string, float> _axes = new Dictionary<string, float>();

        public static bool GetKeyDown(KeyCode key)
        {
            return _down.Contains(key);
        }

        public static bool GetKey(KeyCode key)
        {
            return _held.Contains(key);
        }

        public static float GetAxis(string axisName)
        {
            return _axes.TryGetValue(axisName, out float value) ? value : 0f;
        }

        public static void PressKey(KeyCode key)
        {
            _down.Add(key);
            _held.Add(key);
        }

        /// <summary>
        /// Stand-in only: ends a frame; the keys pressed in it stay held.
        /// </summary>
        public static void EndFrame()
        {
            _down.Clear();
        }

        public static void ReleaseKeys()
        {
            _down.Clear();
            _held.Clear();
        }

        public static void SetAxis(string axisName, float value)
        {
            _axes[axisName] = value;
        }

        public static void ResetInputAxes()
        {
            ReleaseKeys();
            _axes.Clear();
        }
    }

    public class ScriptableObject : Object
    {
    }

    /// <summary>
    /// Plays nothing; counts the plays so that a host can see them.
    /// </summary>
    public class Animation : Behaviour
    {
        public int plays { get; private set; }

        public void Play()
        {
            plays++;
        }
    }

    public class SerializeField : System.Attribute { }
    public class HeaderAttribute : System.Attribute { public HeaderAttribute(string header) { } }
    public class TooltipAttribute : System.Attribute { public TooltipAttribute(string tooltip) { } }
    public class RangeAttribute : System.Attribute { public RangeAttribute(float min, float max) { } }
    public class SpaceAttribute : System.Attribute { }
    public class RequireComponent : System.Attribute { public RequireComponent(System.Type type) { } }

    public class CreateAssetMenuAttribute : System.Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
    }
}
