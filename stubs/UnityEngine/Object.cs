// Stand-in for the Unity engine's object model: a plain replacement written from what the project's
// scripts call, not Unity itself. Objects live in Host's scene list; destroyed ones compare equal to null.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int _nextId;
        int _id = ++_nextId;
        string _name;
        internal bool destroyed;

        public virtual string name { get { return _name; } set { _name = value; } }
        public HideFlags hideFlags { get; set; }

        public int GetInstanceID() {
            return _id;
        }

        public static bool operator ==(Object a, Object b) {
            bool aNull = (object)a == null || a.destroyed;
            bool bNull = (object)b == null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) {
            return !(a == b);
        }

        public static implicit operator bool(Object o) {
            return o != null;
        }

        public override bool Equals(object other) {
            return other is Object o ? this == o : other == null && this == null;
        }

        public override int GetHashCode() {
            return _id;
        }

        public override string ToString() {
            return name + " (" + GetType().FullName + ")";
        }

        internal Object Copy() {
            var copy = (Object)MemberwiseClone();
            copy._id = ++_nextId;
            return copy;
        }

        /// <summary>
        /// Clones a GameObject, or a component's GameObject, with all its components and children;
        /// references into the cloned hierarchy point at the clones. The clone then wakes.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object {
            // Every field is copied, private ones included, and only fields directly holding an
            // Object are remapped. The clone also keeps its name. Unity instead copies serialized
            // fields, remaps references inside lists and arrays too, and appends "(Clone)" to the
            // name.
            var source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            var clone = source.Clone(null, map);
            foreach (var component in map.Values.OfType<Component>()) {
                for (var type = component.GetType(); type != typeof(Component); type = type.BaseType) {
                    foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                        if (field.GetValue(component) is Object value && map.TryGetValue(value, out var mapped)) {
                            field.SetValue(component, mapped);
                        }
                    }
                }
            }
            clone.Wake();
            return (T)map[original];
        }

        public static void Destroy(Object obj) {
            // Destroys at once here, unlike Unity, which defers Destroy to the end of the frame.
            DestroyImmediate(obj);
        }

        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false) {
            if (obj == null) {
                return;
            }
            // No OnDisable or OnDestroy is sent here, unlike Unity, which sends both.
            obj.destroyed = true;
            if (obj is Component component) {
                component.gameObject.components.Remove(component);
            }
            else if (obj is GameObject gameObject) {
                gameObject.transform.SetParent(null);
                Host.objects.Remove(gameObject);
                foreach (var c in gameObject.components) {
                    c.destroyed = true;
                }
                foreach (var child in gameObject.transform.children.ToArray()) {
                    DestroyImmediate(child.gameObject);
                }
            }
        }

        public static T FindObjectOfType<T>() where T : Object {
            return Host.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).OfType<T>().FirstOrDefault();
        }
    }

    public sealed class GameObject : Object
    {
        internal List<Component> components = new List<Component>();

        public GameObject(string name, params Type[] components) {
            this.name = name;
            activeSelf = true;
            bool rect = components.Contains(typeof(RectTransform));
            this.components.Add(rect ? new RectTransform { gameObject = this } : new Transform { gameObject = this });
            Host.objects.Add(this);
            foreach (var type in components.Where(t => t != typeof(RectTransform))) {
                AddComponent(type);
            }
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get; private set; }
        public bool activeInHierarchy { get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

        public void SetActive(bool value) {
            // Deactivating sends no OnDisable here, unlike Unity.
            if (value != activeSelf) {
                activeSelf = value;
                if (value) {
                    Wake();
                }
            }
        }

        public T AddComponent<T>() where T : Component {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type) {
            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            if (activeInHierarchy) {
                component.Wake();
            }
            return component;
        }

        public T GetComponent<T>() {
            return components.OfType<T>().FirstOrDefault();
        }

        public Component GetComponent(string type) {
            return components.FirstOrDefault(c => c.GetType().Name == type);
        }

        public T[] GetComponents<T>() {
            return components.OfType<T>().ToArray();
        }

        public T GetComponentInChildren<T>() {
            return GetComponentsInChildren<T>().FirstOrDefault();
        }

        /// <summary>
        /// This object first, then its children depth first.
        /// </summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) {
            if (!includeInactive && !activeInHierarchy) {
                return new T[0];
            }
            return GetComponents<T>().Concat(transform.children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>(includeInactive))).ToArray();
        }

        public T GetComponentInParent<T>() {
            for (var t = transform; t != null; t = t.parent) {
                var component = t.gameObject.GetComponent<T>();
                if (component != null) {
                    return component;
                }
            }
            return default(T);
        }

        internal void Wake() {
            if (!activeInHierarchy) {
                return;
            }
            foreach (var component in components.ToArray()) {
                component.Wake();
            }
            foreach (var child in transform.children.ToArray()) {
                child.gameObject.Wake();
            }
        }

        internal GameObject Clone(Transform parent, Dictionary<Object, Object> map) {
            var clone = (GameObject)Copy();
            map[this] = clone;
            clone.components = new List<Component>();
            foreach (var component in components) {
                var copy = (Component)component.Copy();
                copy.gameObject = clone;
                copy.awoken = false;
                copy.started = false;
                clone.components.Add(copy);
                map[component] = copy;
            }
            clone.transform.children = new List<Transform>();
            clone.transform.SetParent(parent);
            Host.objects.Add(clone);
            foreach (var child in transform.children) {
                child.gameObject.Clone(clone.transform, map);
            }
            return clone;
        }
    }

    public class Component : Object
    {
        internal bool awoken;
        internal bool started;

        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public Component GetComponent(string type) { return gameObject.GetComponent(type); }
        public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return gameObject.GetComponentInParent<T>(); }

        /// <summary>
        /// Awake the first time the object is active, then OnEnable each time it becomes active.
        /// </summary>
        internal void Wake() {
            // Awake and OnEnable run here whatever Application.isPlaying says, unlike Unity, which
            // in edit mode sends them only to ExecuteInEditMode scripts.
            if (!awoken) {
                awoken = true;
                Send("Awake");
            }
            if (this && (!(this is Behaviour behaviour) || behaviour.enabled)) {
                Send("OnEnable");
            }
        }

        internal void Send(string message) {
            var method = GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
            method?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
        }
    }

    public class Behaviour : Component
    {
        bool _enabled = true;

        public bool enabled {
            get { return _enabled; }
            set {
                // Disabling sends no OnDisable here, unlike Unity.
                if (value != _enabled) {
                    _enabled = value;
                    if (value && awoken && gameObject.activeInHierarchy) {
                        Send("OnEnable");
                    }
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public static void print(object message) {
            Debug.Log(message);
        }

        /// <summary>
        /// Host.Frame calls the method once Time.time reaches now plus time.
        /// </summary>
        public void Invoke(string methodName, float time) {
            Host.invokes.Add(new Host.Call { target = this, method = methodName, due = Time.time + time });
        }
    }

    public class Transform : Component
    {
        Transform _parent;
        internal List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;

        /// <summary>
        /// Setting it keeps the world position, as in Unity.
        /// </summary>
        public Transform parent {
            get { return _parent; }
            set {
                var world = position;
                SetParent(value);
                position = world;
            }
        }

        public Vector3 position {
            // World position is simply the parent's plus the local one, unlike Unity, which also
            // applies the parent's rotation and scale.
            get { return _parent == null ? localPosition : _parent.position + localPosition; }
            set { localPosition = _parent == null ? value : value - _parent.position; }
        }

        internal void SetParent(Transform value) {
            _parent?.children.Remove(this);
            _parent = value;
            value?.children.Add(this);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition { get; set; }
        public Vector2 sizeDelta { get; set; }
    }
}
