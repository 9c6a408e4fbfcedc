// Stand-in for UnityEngine's object model: Object, GameObject, Component, Transform, RectTransform,
// MonoBehaviour and ScriptableObject, with the messages, Instantiate, deferred Destroy and Input that
// the mod relies on. HostStandIn.Game drives the frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private static readonly List<Object> PendingDestroy = new List<Object>();
        internal bool destroyed;

        public virtual string name { get; set; }

        public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.destroyed;

        public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null);

        // Copies the whole hierarchy with its components; references inside the copy point at the copy.
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            if (!(original is GameObject) && !(original is Component))
            {
                // A non-scene object is copied field by field, so lists and other reference fields
                // stay shared with the original, unlike Unity, which copies serialized fields
                // deeply.
                T copy = (T)original.Copy();
                copy.name = original.name + "(Clone)";
                return copy;
            }

            GameObject source = original as GameObject ?? (original as Component).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject clone = source.Clone(map);
            clone.name = source.name + "(Clone)";
            foreach (Object copy in map.Values)
                for (Type type = copy.GetType(); type != typeof(Object); type = type.BaseType)
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (field.GetValue(copy) is Object value && map.TryGetValue(value, out Object mapped))
                            field.SetValue(copy, mapped);
            clone.transform.SetParent(parent, false);
            if (clone.activeInHierarchy)
                clone.Wake();
            return (T)map[original];
        }

        // Takes effect at the end of the frame.
        public static void Destroy(Object obj) => PendingDestroy.Add(obj);

        internal static void FlushDestroyed()
        {
            foreach (Object obj in PendingDestroy.ToArray())
                obj.DestroyNow();
            PendingDestroy.Clear();
        }

        internal virtual void DestroyNow() => destroyed = true;

        internal Object Copy() => (Object)MemberwiseClone();
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> Scene = new List<GameObject>();
        internal List<Component> components = new List<Component>();
        private bool activeSelf = true;

        public Transform transform { get; private set; }
        public GameObject gameObject => this;
        public bool activeInHierarchy => activeSelf && (!transform.parent || transform.parent.gameObject.activeInHierarchy);

        public GameObject(string name, params Type[] componentTypes)
        {
            this.name = name;
            transform = componentTypes.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            transform.gameObject = this;
            components.Add(transform);
            Scene.Add(this);
            foreach (Type type in componentTypes.Where(t => !typeof(Transform).IsAssignableFrom(t)))
                AddComponent(type);
        }

        public void SetActive(bool value)
        {
            activeSelf = value;
            if (activeInHierarchy)
                Wake();
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            Component component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            components.Add(component);
            if (activeInHierarchy && component is MonoBehaviour behaviour)
                behaviour.Wake();
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        internal void Wake()
        {
            foreach (MonoBehaviour behaviour in transform.GetComponentsInChildren<MonoBehaviour>(false))
                behaviour.Wake();
        }

        internal GameObject Clone(Dictionary<Object, Object> map)
        {
            GameObject copy = (GameObject)Copy();
            map[this] = copy;
            copy.components = new List<Component>();
            foreach (Component component in components)
            {
                Component c = (Component)component.Copy();
                c.gameObject = copy;
                if (c is MonoBehaviour behaviour)
                    behaviour.awoken = behaviour.started = false;
                copy.components.Add(c);
                map[component] = c;
            }
            copy.transform = (Transform)map[transform];
            copy.transform.children = new List<Transform>();
            foreach (Transform child in transform.children)
            {
                Transform childCopy = child.gameObject.Clone(map).transform;
                childCopy.parentTransform = copy.transform;
                copy.transform.children.Add(childCopy);
            }
            Scene.Add(copy);
            return copy;
        }

        internal override void DestroyNow()
        {
            // No OnDisable or OnDestroy message reaches the destroyed components here, unlike
            // Unity.
            foreach (Transform child in transform.children.ToArray())
                child.gameObject.DestroyNow();
            foreach (Component component in components)
                component.destroyed = true;
            if (transform.parent)
                transform.parent.children.Remove(transform);
            Scene.Remove(this);
            base.DestroyNow();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => gameObject.components.OfType<T>().ToArray();
        public T GetComponentInChildren<T>(bool includeInactive) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        // Depth first, this object included; inactive objects only when asked for.
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> found = new List<T>();
            Collect(transform, includeInactive, found);
            return found.ToArray();
        }

        private static void Collect<T>(Transform node, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !node.gameObject.activeInHierarchy)
                return;
            found.AddRange(node.gameObject.components.OfType<T>());
            foreach (Transform child in node.children)
                Collect(child, includeInactive, found);
        }

        internal override void DestroyNow()
        {
            gameObject.components.Remove(this);
            base.DestroyNow();
        }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain field in this stub: setting it sends neither OnEnable nor OnDisable, as the
        /// Unity property does.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;

        internal void Wake()
        {
            if (awoken)
                return;
            awoken = true;
            // Only Awake is sent by this method, where Unity follows Awake with OnEnable when a
            // behaviour on an active object wakes.
            Send("Awake");
        }

        internal void Send(string message) =>
            GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null)?.Invoke(this, null);
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentTransform;
        internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition;

        public Transform parent => parentTransform;
        public int childCount => children.Count;

        public Vector3 position
        {
            // Only translation is summed up the parent chain here; Unity also applies each
            // parent's rotation and scale.
            get => parent ? parent.position + localPosition : localPosition;
            set => localPosition = parent ? value - parent.position : value;
        }

        public Transform GetChild(int index) => children[index];
        public int GetSiblingIndex() => parent ? parent.children.IndexOf(this) : 0;

        public void SetSiblingIndex(int index)
        {
            parent.children.Remove(this);
            parent.children.Insert(Math.Min(index, parent.children.Count), this);
        }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 world = position;
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
            if (worldPositionStays)
                position = world;
        }

        // A path of child names separated by '/'.
        public Transform Find(string path)
        {
            Transform node = this;
            foreach (string part in path.Split('/'))
            {
                node = node.children.FirstOrDefault(c => c.name == part);
                if (node == null)
                    return null;
            }
            return node;
        }

        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    }

    // Its anchored position is its local position, measured from the parent's pivot.
    public class RectTransform : Transform
    {
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta;
        /// <summary>
        /// offsetMin and offsetMax are separate fields in this stub, not tied to sizeDelta and
        /// anchoredPosition as in Unity.
        /// </summary>
        public Vector2 offsetMin;
        public Vector2 offsetMax;

        public Vector2 anchoredPosition
        {
            // Unity measures anchoredPosition from the anchors' reference point, so it agrees with
            // this local position only while the anchors meet at the parent's pivot.
            get => new Vector2(localPosition.x, localPosition.y);
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }

        public Rect rect
        {
            get
            {
                Vector2 size = sizeDelta;
                if (parent is RectTransform outer)
                {
                    size.x += (anchorMax.x - anchorMin.x) * outer.rect.width;
                    size.y += (anchorMax.y - anchorMin.y) * outer.rect.height;
                }
                return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
            }
        }

        // 0 bottom-left, 1 top-left, 2 top-right, 3 bottom-right.
        public void GetWorldCorners(Vector3[] corners)
        {
            Rect r = rect;
            Vector3 p = position;
            corners[0] = p + new Vector3(r.xMin, r.yMin, 0f);
            corners[1] = p + new Vector3(r.xMin, r.yMax, 0f);
            corners[2] = p + new Vector3(r.xMax, r.yMax, 0f);
            corners[3] = p + new Vector3(r.xMax, r.yMin, 0f);
        }
    }

    public enum KeyCode { Escape }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> Pressed = new HashSet<KeyCode>();
        public static bool GetKeyDown(KeyCode key) => Pressed.Contains(key);
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }
}
