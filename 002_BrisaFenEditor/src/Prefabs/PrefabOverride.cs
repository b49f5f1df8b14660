/*
 * Stores prefab overrides as a serializable tree: a PrefabOverrideObject names an object by path
 * segments and holds PrefabOverrideComponent entries per component type name, each holding
 * PrefabOverride entries per property path. Collections are plain arrays, grown by copying into a
 * new array one slot longer, shrunk by rebuilding, and searched linearly for the first matching
 * name. Nothing rejects duplicate names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BrisaFen.Editor.Prefabs
{
    [Serializable]
    public class PrefabOverride
    {
        [SerializeField]
        private string _path;
        public string Path {
            get {
                return _path;
            }
        }

        /// <summary>
        /// One field per serializable value kind; the constructor sets only the path and leaves the
        /// others at their defaults.
        /// </summary>
        [SerializeField]
        private AnimationCurve _animationCurveValue;

        [SerializeField]
        private bool _booleanValue;

        [SerializeField]
        private Bounds _boundsValue;

        [SerializeField]
        private Color _colorValue;

        [SerializeField]
        private double _doubleValue;

        [SerializeField]
        private float _floatValue;

        [SerializeField]
        private int _intValue;

        [SerializeField]
        private long _longValue;

        [SerializeField]
        private UnityEngine.Object _objectReferenceValue;

        [SerializeField]
        private Quaternion _quaternionValue;

        [SerializeField]
        private Rect _rectValue;

        [SerializeField]
        private string _stringValue;

        [SerializeField]
        private Vector2 _vector2Value;

        [SerializeField]
        private Vector3 _vector3Value;

        [SerializeField]
        private Vector4 _vector4Value;

        public PrefabOverride(string path) {
            _path = path;
        }
    }

    [Serializable]
    class PrefabOverrideComponent
    {
        [SerializeField]
        private string _typeName;

        [SerializeField]
        private bool _isExpanded = true;

        /// <summary>
        /// Starts empty rather than null so Count and lookups work before any property is added.
        /// </summary>
        [SerializeField]
        private PrefabOverride[] _overrideProperties = new PrefabOverride[0];

        public PrefabOverrideComponent(string typeName) {
            _typeName = typeName;
        }

        public bool IsExpanded { get { return _isExpanded; } set { _isExpanded = value; } }
        public int Count { get { return _overrideProperties.Length; } }
        public string TypeName { get { return _typeName; } }
        /// <summary>
        /// Returns the stored array itself, so writes into it change this component's entries.
        /// </summary>
        public PrefabOverride[] Properties { get { return _overrideProperties; } }

        /// <summary>
        /// E.g. with two properties, a three-slot array receives copies of slots 0 and 1 and the
        /// new entry at slot 2; existing paths are not checked, so a repeated path adds a second
        /// entry.
        /// </summary>
        public PrefabOverride AddProperty(string property) {
            var prefabProperty = new PrefabOverride(property);
            var properties = new PrefabOverride[_overrideProperties.Length + 1];
            _overrideProperties.CopyTo(properties, 0);
            properties[properties.Length - 1] = prefabProperty;
            _overrideProperties = properties;
            return prefabProperty;
        }

        public void RemoveProperty(string property) {
            // Drops every property with that path, not just the first.
            _overrideProperties = _overrideProperties.Where(p => p.Path != property).ToArray();
        }

        public int IndexOf(string property) {
            for (int i = 0; i < _overrideProperties.Length; i++) {
                if (_overrideProperties[i].Path == property) {
                    return i;
                }
            }

            return -1;
        }

        public PrefabOverride GetPropertyAt(int index) {
            // Only -1, the IndexOf miss value, maps to null; any other out-of-range index throws.
            if (index == -1) { return null; }

            return _overrideProperties[index];
        }

        public PrefabOverride GetProperty(string property) {
            int index = IndexOf(property);
            if (index == -1) { return null; }
            return _overrideProperties[index];
        }
    }

    [Serializable]
    class PrefabOverrideObject
    {
        [SerializeField]
        private bool _isExpanded = true;

        /// <summary>
        /// Path segments of the overridden object; the array passed in is stored as is.
        /// </summary>
        [SerializeField]
        private string[] _path = new string[0];

        /// <summary>
        /// The FormerlySerializedAs attribute lets data saved under the old field name _components
        /// load into this field.
        /// </summary>
        [SerializeField]
        [UnityEngine.Serialization.FormerlySerializedAs("_components")]
        private PrefabOverrideComponent[] _overrideComponents = new PrefabOverrideComponent[0];

        public PrefabOverrideObject(string[] path) {
            _path = path;
        }

        public bool IsExpanded { get { return _isExpanded; } set { _isExpanded = value; } }

        public int Count { get { return _overrideComponents.Length; } }

        public string[] ObjectPath { get { return _path; } }
        public PrefabOverrideComponent[] Components { get { return _overrideComponents; } }

        /// <summary>
        /// Grows the array like AddProperty and returns the new entry for the caller to fill.
        /// </summary>
        public PrefabOverrideComponent AddComponent(string component) {
            var prefabComponent = new PrefabOverrideComponent(component);
            var components = new PrefabOverrideComponent[_overrideComponents.Length + 1];
            _overrideComponents.CopyTo(components, 0);
            components[components.Length - 1] = prefabComponent;
            _overrideComponents = components;
            return prefabComponent;
        }

        public void RemoveComponent(PrefabOverrideComponent component) {
            var components = _overrideComponents.ToList();
            // Removes only the first entry that is this same instance, since the class uses
            // reference equality.
            components.Remove(component);
            _overrideComponents = components.ToArray();
        }

        public int IndexOf(string componentType) {
            for (int i = 0; i < _overrideComponents.Length; i++) {
                if (_overrideComponents[i].TypeName == componentType) {
                    return i;
                }
            }

            return -1;
        }
        
        public PrefabOverrideComponent GetComponentAt(int index)
        {
            if (index == -1) { return null; }

            return _overrideComponents[index];
        }

        public PrefabOverrideComponent GetComponent(string componentType)
        {
            // A duplicated type name resolves to its earliest entry.
            int index = IndexOf(componentType);
            if (index == -1) { return null; }
            return _overrideComponents[index];
        }
    }
}
