/*
 * Keeps an editor-only, three-level tree of property overrides for a nested prefab: object path,
 * then component type name, then property path. Each object path is a string array resolved from
 * the Transform of the IPrefab on the same GameObject. Every element but the last names a nested
 * prefab by its prefab GUID, and the last names a GameObject by the value of its Guid component.
 * Add, lookup and remove all start from GetPrefabOverrideIndex's element-by-element path match,
 * and removal prunes emptied levels. ForEachProperty resolves each stored path to a live target
 * and reports serialized paths in the same form GetSerializedPrefabOverride builds.
 */
using System;
using System.Linq;
using System.Text;
using UnityEngine;
using System.Collections.Generic;

namespace BrisaFen.Editor.Prefabs {
    /// <summary>
    /// Overrides for an individual prefab when it is nested inside another prefab. These components can be added
    /// to the root or a child GameObject deep within the prefab. The overrides for this prefab should be set in the
    /// GameObject where the component is added to.
    /// 
    /// If the root of a prefab is nested in another prefab, a Prefab Overrides component can be added to either
    /// the nested root GameObject or one of the parent GameObjects leading up to the root of the overriding prefab.
    /// </summary>
    [ExecuteInEditMode]
    [SaveInParent]
    public sealed class PrefabOverrides : MonoBehaviour {
        /// <summary>
        /// Callback for processing properties of a component object.
        /// </summary>
        /// <param name="target"></param>
        /// <param name="override"></param>
        /// <param name="overridePath"></param>
        public delegate void NonSerializedPrefabOverrideCallback(UnityEngine.Object target, PrefabOverride @override,
            string overridePath);

        /// <summary>
        /// Filled lazily by the Prefab getter and marked NonSerialized, so it is looked up again
        /// after a reload rather than stored.
        /// </summary>
        [NonSerialized] private IPrefab _cachedPrefab;

        /// <summary>
        /// The overrides for the prefab. This includes each override path and the components to target
        /// in the hierarchy of the overridden prefab.
        /// </summary>
        [SerializeField,
         HideInInspector]
        private List<PrefabOverrideObject> _overrideObjects = new List<PrefabOverrideObject>();

        /// <summary>
        /// The prefab that these overrides are for.
        /// </summary>
        public IPrefab Prefab {
            get {
                // Fetches again when the cache is empty or when its Object compares equal to null,
                // as a destroyed Unity object does, so a stale reference is not handed out.
                if (_cachedPrefab == null ||
                    _cachedPrefab.Object == null) {
                    _cachedPrefab = GetComponent<IPrefab>();
                }

                return _cachedPrefab;
            }
        }

        /// <summary>
        /// The amount of overrides that are available.
        /// </summary>
        public int Count {
            get { return _overrideObjects.Count; }
        }

        /// <summary>
        /// Returns a collection of override objects. The override objects are used to determine
        /// the targets of the components and property overrides. The path to the target is the index
        /// of the targets.
        /// </summary>
        /// <returns></returns>
        public string[][] GetObjects() {
            // Returns one entry per override object in storage order; each entry is that object's
            // path array, which is the key the other methods take.
            return _overrideObjects.Select(o => o.ObjectPath).ToArray();
        }

        /// <summary>
        /// Returns a collection of components that should be overridden for the provided target.
        /// The components are in the same order as the collection of targets.
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public string[] GetComponents(string[] path) {
            var o = GetObjectOverride(path);
            // Null means no override object matches the path, while an empty array means the
            // object exists but its component array is null, so callers can tell the two cases
            // apart.
            if (o == null) {
                return null;
            }
            if (o.Components == null) {
                return new string[0];
            }

            return o.Components.Select(c => c.TypeName).ToArray();
        }

        /// <summary>
        /// Returns a list of properties that should be overridden for the provided object and component.
        /// The properties are in the same order as the list of components.
        /// </summary>
        /// <param name="path"></param>
        /// <param name="component"></param>
        /// <returns></returns>
        public PrefabOverride[] GetProperties(string[] path, string component) {
            var o = GetObjectOverride(path);
            if (o == null) {
                return null;
            }

            var c = o.GetComponent(component);
            if (c == null) {
                return null;
            }
            // Follows the same null-versus-empty rule as GetComponents, one level deeper: null
            // when the path or component is unknown, and empty when the component has no property
            // array.
            if (c.Properties == null) {
                return new PrefabOverride[0];
            }

            return c.Properties;
        }

        /// <summary>
        /// Builds a text listing for the object at the path, with no trailing newline. Each
        /// component type name goes on its own line, followed by its property paths indented four
        /// spaces. For example, A with x and y plus B with z gives "A\n    x\n    y\nB\n    z".
        /// Returns an empty string when no object matches.
        /// </summary>
        public string GetObjectOverrides(string[] path) {
            var sb = new StringBuilder();
            var objectOverride = GetObjectOverride(path);
            if (objectOverride == null) {
                return string.Empty;
            }
            for (var i = 0; i < objectOverride.Count; i++) {
                var component = objectOverride.GetComponentAt(i);
                sb.Append(component.TypeName);
                sb.Append("\n");
                for (var j = 0; j < component.Count; j++) {
                    var property = component.GetPropertyAt(j);
                    sb.Append("    ");
                    sb.Append(property.Path);
                    if (j != component.Count - 1) {
                        sb.Append("\n");
                    }
                }

                if (i != objectOverride.Count - 1) {
                    sb.Append("\n");
                }
            }

            return sb.ToString();
        }

        public bool GetObjectHasOverride(string[] path) {
            return GetObjectOverride(path) != null;
        }

        /// <summary>
        /// Expansion flags live on the override entries themselves, so they exist only for entries
        /// already added. An unknown path or component reads as collapsed, and setting a flag on
        /// one is ignored rather than creating an entry.
        /// </summary>
        public bool GetComponentIsExpanded(string[] path, string component) {
            var componentOverride = GetComponentOverride(path, component);
            if (componentOverride == null) {
                return false;
            }

            return componentOverride.IsExpanded;
        }

        public void SetComponentIsExpanded(string[] path, string component, bool isExpanded) {
            var componentOverride = GetComponentOverride(path, component);
            if (componentOverride == null) {
                return;
            }

            componentOverride.IsExpanded = isExpanded;
        }

        /// <summary>
        /// Object-level flag; it follows the same rules as the component flag, so it is false and
        /// cannot be set until an override exists at this path.
        /// </summary>
        public bool GetObjectIsExpanded(string[] path) {
            var objectOverride = GetObjectOverride(path);
            if (objectOverride == null) {
                return false;
            }

            return objectOverride.IsExpanded;
        }

        public void SetObjectIsExpanded(string[] path, bool isExpanded) {
            var objectOverride = GetObjectOverride(path);
            if (objectOverride == null) {
                return;
            }

            objectOverride.IsExpanded = isExpanded;
        }

        /// <summary>
        /// Gets or creates an entry at each level, so calling twice with the same arguments returns
        /// the existing override instead of adding a duplicate. A new object entry is appended at
        /// the end of _overrideObjects, which fixes its index in the serialized paths.
        /// </summary>
        public PrefabOverride AddPrefabOverride(string[] path, string component, string property) {
            var o = GetObjectOverride(path);
            if (o == null) {
                o = new PrefabOverrideObject(path);
                _overrideObjects.Add(o);
            }

            var c = o.GetComponent(component);
            if (c == null) {
                c = o.AddComponent(component);
            }

            var p = c.GetProperty(property);
            if (p == null) {
                p = c.AddProperty(property);
            }

            return p;
        }

        /// <summary>
        /// Builds the SerializedProperty path of one override from the positions of its object,
        /// component and property in their lists. For example, object 2, component 0 and property 1
        /// give
        /// "_overrideObjects.Array.data[2]._overrideComponents.Array.data[0]._overrideProperties.Array.data[1]".
        /// A missing level at any point gives an empty string.
        /// </summary>
        public string GetSerializedPrefabOverride(string[] path, string component, string property) {
            var pathBuilder = new StringBuilder();
            var index = GetPrefabOverrideIndex(path);
            if (index == -1) {
                return string.Empty;
            }

            var objectOverride = GetPrefabOverrideAtIndex(index);
            pathBuilder.Append("_overrideObjects.Array.data[" + index + "].");

            // The index variable is reused for each level; from here on it holds the component's
            // position inside the object entry.
            index = objectOverride.IndexOf(component);
            if (index == -1) {
                return string.Empty;
            }

            var componentOverride = objectOverride.GetComponentAt(index);
            pathBuilder.Append("_overrideComponents.Array.data[" + index + "].");

            index = componentOverride.IndexOf(property);
            if (index == -1) {
                return string.Empty;
            }

            pathBuilder.Append("_overrideProperties.Array.data[" + index + "]");

            return pathBuilder.ToString();
        }

        public PrefabOverride GetPrefabOverride(string[] path, string component, string property) {
            var o = GetObjectOverride(path);
            if (o == null) {
                return null;
            }

            var c = o.GetComponent(component);
            if (c == null) {
                return null;
            }

            return c.GetProperty(property);
        }

        /// <summary>
        /// Removes the property, then prunes upward: an emptied component is removed from its
        /// object, and an emptied object is removed from _overrideObjects. Removing from the list
        /// shifts later objects down, so serialized paths built earlier for those objects then
        /// address different data.
        /// </summary>
        public void RemovePrefabOverride(string[] path, string component, string property) {
            var o = GetObjectOverride(path);
            if (o == null) {
                return;
            }

            var c = o.GetComponent(component);
            if (c == null) {
                return;
            }

            c.RemoveProperty(property);

            if (c.Count > 0) {
                return;
            }

            o.RemoveComponent(c);

            if (o.Count > 0) {
                return;
            }

            _overrideObjects.Remove(o);
        }

        /// <summary>
        /// Walks every stored override, resolves its path to a live GameObject, and calls action
        /// with the target, the override and its serialized path for each property. Null entries,
        /// paths that no longer resolve and components missing from the GameObject are skipped; a
        /// warning is logged only when Config.DEBUG_WARNING is set.
        /// </summary>
        public void ForEachProperty(NonSerializedPrefabOverrideCallback action) {
            for (var i = 0; i < _overrideObjects.Count; i++) {
                if (_overrideObjects[i] == null) {
                    if (Config.DEBUG_WARNING) {
                        Console.LogWarning("Object Override is null");
                    }

                    continue;
                }

                var gameObject = GetObjectAtPath(this, _overrideObjects[i].ObjectPath);
                if (gameObject == null) {
                    if (Config.DEBUG_WARNING) {
                        Console.LogWarning("GameObject is null");
                    }

                    continue;
                }

                for (var j = 0; j < _overrideObjects[i].Components.Length; j++) {
                    var component = _overrideObjects[i].Components[j];

                    UnityEngine.Object target;
                    // The type name "GameObject" stands for the GameObject itself, which
                    // GetComponent cannot return. Any other name is looked up as a component by
                    // its type name string.
                    if (component.TypeName != "GameObject") {
                        target = gameObject.GetComponent(component.TypeName);
                        if (target == null) {
                            if (Config.DEBUG_WARNING) {
                                Console.LogWarning("Component is null");
                            }

                            continue;
                        }
                    }
                    else {
                        target = gameObject;
                    }

                    for (var k = 0; k < component.Properties.Length; k++) {
                        // i, j and k are positions in the stored arrays, including entries skipped
                        // above, so the path matches the serialized layout that
                        // GetSerializedPrefabOverride produces.
                        action(target, component.Properties[k],
                            "_overrideObjects.Array.data[" + i + "]." +
                            "_overrideComponents.Array.data[" + j + "]." +
                            "_overrideProperties.Array.data[" + k + "]");
                    }
                }
            }
        }

        /// <summary>
        /// Runs in the editor because of ExecuteInEditMode; in play mode the component destroys
        /// itself at once, so overrides never exist at runtime. In the editor it removes itself
        /// unless its GameObject has a parent and carries both an IPrefab and an INestedPrefab, and
        /// some ancestor also has an IPrefab.
        /// </summary>
        void OnEnable() {
            if (Application.isPlaying) {
                Destroy(this);
                return;
            }

            if (transform.parent == null) {
                Debug.LogWarning("PrefabOverrides can only be added to a nested prefab");
                DestroyImmediate(this);
                return;
            }

            if (Prefab == null) {
                Debug.LogWarning("PrefabOverrides can only be added to a nested prefab");
                DestroyImmediate(this);
                return;
            }

            if (GetComponent<INestedPrefab>() == null) {
                Debug.LogWarning("PrefabOverrides can only be added to a nested prefab");
                DestroyImmediate(this);
                return;
            }

            if (transform.parent.GetComponentInParent<IPrefab>() == null) {
                Debug.LogWarning("PrefabOverrides can only be added to a nested prefab");
                DestroyImmediate(this);
                return;
            }

            // Only one instance per GameObject is kept: the first non-null one survives, and the
            // rest are destroyed with allowDestroyingAssets set to true so that duplicates also go
            // on prefab assets.
            var prefabOverrides = GetComponents<PrefabOverrides>();
            if (prefabOverrides.Length > 1) {
                Debug.LogError("Multiple PrefabOverrides components on a GameObject are not allowed.");
                var first = prefabOverrides.FirstOrDefault(p => p != null);
                for (var i = prefabOverrides.Length - 1; i > -1; i--) {
                    if (prefabOverrides[i] != first) {
                        DestroyImmediate(prefabOverrides[i], true);
                    }
                }
            }
        }

        private PrefabOverrideObject GetPrefabOverrideAtIndex(int index) {
            return _overrideObjects[index];
        }

        /// <summary>
        /// Linear search for the first entry whose ObjectPath has the same length and an equal
        /// string at every position, using ordinal comparison, or -1 if none matches. Order
        /// matters, so ["a","b"] does not match ["b","a"].
        /// </summary>
        private int GetPrefabOverrideIndex(string[] path) {
            var index = -1;
            for (var i = 0; i < _overrideObjects.Count; i++) {
                if (_overrideObjects[i].ObjectPath.Length == path.Length) {
                    var different = false;
                    for (var j = 0; j < _overrideObjects[i].ObjectPath.Length; j++) {
                        if (_overrideObjects[i].ObjectPath[j] != path[j]) {
                            different = true;
                            break;
                        }
                    }

                    if (!different) {
                        index = i;
                        break;
                    }
                }
            }

            return index;
        }

        internal PrefabOverrideComponent GetComponentOverride(string[] path, string component) {
            var o = GetObjectOverride(path);
            if (o == null) {
                return null;
            }

            var c = o.GetComponent(component);
            if (c == null) {
                return null;
            }

            return c;
        }

        internal PrefabOverrideObject GetObjectOverride(string[] path) {
            var index = GetPrefabOverrideIndex(path);
            if (index <= -1) {
                return null;
            }

            return _overrideObjects[index];
        }

        /// <summary>
        /// Returns a game object in the overridden prefab. If the path is null, no game object will be returned.
        /// </summary>
        /// <param name="properties"></param>
        /// <param name="path"></param>
        /// <returns></returns>
        public static GameObject GetObjectAtPath(PrefabOverrides properties, string[] path) {
            // The walk starts at the Transform of the IPrefab on this GameObject. An empty path
            // never enters the loop and returns that root GameObject itself.
            if (properties == null || properties.Prefab == null || properties.Prefab.Object == null) {
                return null;
            }
            if (path == null) {
                return null;
            }

            var target = properties.Prefab.Transform;
            // Each element but the last picks a nested prefab by PrefabGuid below the current
            // transform, narrowing the search root; the last picks a GameObject by its Guid value.
            // For example, ["P1","G"] finds the IPrefab whose PrefabGuid is "P1", then the Guid
            // with Value "G" under it.
            for (var i = 0; i < path.Length; i++) {
                if (i == path.Length - 1) {
                    // There shouldn't be a prefab guid at the last index
                    target = GetGameObjectWithGuid(target, path[i]);
                }
                else {
                    target = GetPrefabWithGuid(target, path[i]);
                }

                // Any step that fails to resolve ends the walk with null.
                if (target == null) {
                    return null;
                }
            }

            if (target == null) {
                return null;
            }

            return target.gameObject;
        }

        internal static Transform GetGameObjectWithGuid(Transform root, string guid) {
            // Searches the root and all descendants, inactive ones included, in hierarchy order.
            // The first Guid whose Value equals the string wins, so duplicate values resolve to
            // whichever comes first.
            var components = root.GetComponentsInChildren<Guid>(true);
            foreach (var c in components) {
                if (c.Value == guid) {
                    return c.transform;
                }
            }

            return null;
        }

        internal static Transform GetPrefabWithGuid(Transform root, string guid) {
            // Runs the same search for IPrefab by PrefabGuid; because the root's own IPrefab is
            // included, an element naming the current prefab resolves to that prefab itself.
            var components = root.GetComponentsInChildren<IPrefab>(true);
            foreach (var c in components) {
                if (c.PrefabGuid == guid) {
                    return c.Transform;
                }
            }

            return null;
        }

        /// <summary>
        /// Climbs from the parent and returns the ObjectGuid value of the nearest ancestor that has
        /// an IPrefab, or an empty string when no ancestor has one.
        /// </summary>
        string GetParentGuid() {
            var parent = transform.parent;
            while (parent != null) {
                var prefab = parent.GetComponent<IPrefab>();
                if (prefab != null) {
                    return prefab.ObjectGuid.Value;
                }

                parent = parent.parent;
            }

            return string.Empty;
        }
    }
}
