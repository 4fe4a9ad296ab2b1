// Stand-in for the Unity engine (not the engine itself): objects, components, transforms and the
// frame loop, plain enough that the game's scripts run outside Unity.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool _destroyed;

        /// <summary>As in Unity, the object goes at the end of the frame.</summary>
        public static void Destroy(Object obj) => Engine.Destroyed.Add(obj);

        internal virtual void End() => _destroyed = true;

        // A destroyed object compares equal to null, as in Unity.
        private static bool IsNull(Object obj) => ReferenceEquals(obj, null) || obj._destroyed;
        public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => base.GetHashCode();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        public Transform transform { get; }
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public GameObject(string name)
        {
            this.name = name;
            // Every object gets a RectTransform here; in Unity a plain GameObject gets a
            // Transform.
            transform = AddComponent<RectTransform>();
            Engine.Objects.Add(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            _components.Add(component);
            return component;
        }

        public T GetComponent<T>() => _components.OfType<T>().FirstOrDefault();

        public void SetActive(bool value) => activeSelf = value;

        internal override void End()
        {
            base.End();
            foreach (var child in transform._children.ToList())
                child.gameObject.End();
            foreach (var component in _components)
                component.End();
            transform.SetParent(null);
            Engine.Objects.Remove(this);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        /// <summary>This object's and its active descendants' components of type T.</summary>
        public T[] GetComponentsInChildren<T>()
        {
            var found = new List<T>();
            Collect(gameObject, found);
            return found.ToArray();
        }

        private static void Collect<T>(GameObject gameObject, List<T> found)
        {
            if (!gameObject.activeSelf)
                return;
            found.AddRange(gameObject._components.OfType<T>());
            foreach (var child in gameObject.transform._children)
                Collect(child.gameObject, found);
        }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> _children = new List<Transform>();
        public Transform parent { get; private set; }
        public Vector3 localPosition;

        public Vector3 position
        {
            // Position only adds offsets; Unity also applies the parents' rotation and scale.
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }

        /// <summary>
        /// The local position is kept, so the world position moves; Unity's SetParent keeps the
        /// world position by default.
        /// </summary>
        public void SetParent(Transform value)
        {
            parent?._children.Remove(this);
            parent = value;
            parent?._children.Add(this);
        }
    }

    /// <summary>Every GameObject's transform here, so UI objects find theirs.</summary>
    public class RectTransform : Transform
    {
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// Unlike Unity, no Awake or OnEnable runs on the new instance.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
    }

    [System.AttributeUsage(System.AttributeTargets.Class)]
    public class CreateAssetMenuAttribute : System.Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
    }
}
