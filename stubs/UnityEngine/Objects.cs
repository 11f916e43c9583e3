// Stand-in for the Unity engine (not the engine itself): objects, components and the transform
// hierarchy, with Instantiate and a Destroy that takes effect at the end of the frame.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }

    public class Object
    {
        public string name = "";

        public static T Instantiate<T>(T original) where T : Object => (T)original.Clone(null);
        // Keeps the original's local position under the new parent.
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)original.Clone(parent);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            T copy = (T)original.Clone(parent);
            Transform t = (copy as GameObject).transform;
            t.position = position;
            t.rotation = rotation;
            return copy;
        }

        /// <summary>
        /// A component is copied alone and still belongs to the original's game object, unlike
        /// Unity, which copies the whole game object and returns the copy's component.
        /// </summary>
        internal virtual Object Clone(Transform parent) => (Object)MemberwiseClone();

        /// <summary>
        /// Only queues the object: Host.Frame acts on game objects alone, so a destroyed component
        /// stays in place, and nothing makes a destroyed object compare equal to null as Unity's
        /// do.
        /// </summary>
        public static void Destroy(Object o) => Host.destroyed.Add(o);
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        public Transform transform { get; }
        private bool active = true;

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            transform = Add(new Transform());
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        // Awake runs the first time a behaviour's object is active, as in Unity.
        public void SetActive(bool value)
        {
            active = value;
            if (activeInHierarchy) Host.Wake(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T c = Add(new T());
            if (activeInHierarchy) Host.Wake(this);
            return c;
        }

        private T Add<T>(T c) where T : Component
        {
            c.gameObject = this;
            components.Add(c);
            if (c is MonoBehaviour b) Host.behaviours.Add(b);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        // Copies the object with its children and its components' fields; events start empty, as
        // Unity copies only the serialized listeners.
        internal override Object Clone(Transform parent)
        {
            GameObject copy = Copy(this);
            copy.name = name + "(Clone)";
            if (parent != null) copy.transform.SetParent(parent, false);
            if (copy.activeInHierarchy) Host.Wake(copy);
            return copy;
        }

        private static GameObject Copy(GameObject source)
        {
            GameObject copy = new GameObject(source.name) { active = source.active };
            Transform t = copy.transform;
            t.localPosition = source.transform.localPosition;
            t.localRotation = source.transform.localRotation;
            t.localScale = source.transform.localScale;
            foreach (Component c in source.components.Where(c => !(c is Transform)))
            {
                Component k = (Component)c.Clone(null);
                if (k is MonoBehaviour b) b.awake = b.started = false;
                for (Type type = k.GetType(); type != typeof(Component); type = type.BaseType)
                    foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (typeof(Events.UnityEventBase).IsAssignableFrom(f.FieldType)) f.SetValue(k, Activator.CreateInstance(f.FieldType));
                copy.Add(k);
            }
            foreach (Transform child in source.transform.children)
                Copy(child.gameObject).transform.SetParent(t, false);
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awake, started;
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        public Transform parent { get; private set; }
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        /// <summary>
        /// Matches only the exact name of a direct child, where Unity's Find also follows a path of
        /// names joined by slashes.
        /// </summary>
        public Transform Find(string n) => children.FirstOrDefault(c => c.gameObject.name == n);

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 position = this.position;
            Quaternion rotation = this.rotation;
            parent?.children.Remove(this);
            parent = p;
            p?.children.Add(this);
            if (!worldPositionStays) return;
            this.position = position;
            this.rotation = rotation;
        }

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.TransformPoint(localPosition);
            set => localPosition = parent == null ? value : parent.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        private Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(localScale, p);
        private Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 v = Quaternion.Inverse(rotation) * (p - position);
            return new Vector3(v.x / localScale.x, v.y / localScale.y, v.z / localScale.z);
        }

        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;

        // Moves along the object's own axes.
        public void Translate(Vector3 translation) => position += rotation * translation;
    }
}
