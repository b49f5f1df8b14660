/*
 * Marks a GameObject as a nested prefab instance and forwards asset, asset guid and reference
 * collection queries to the Prefab component on the same object, giving null or an empty string
 * when there is none. Component and object lookups are cached, with this != null guarding reads on
 * a destroyed component.
 */
using System.Linq;
using UnityEngine;

namespace BrisaFen.Editor.Prefabs
{
    [ExecuteInEditMode]
    public sealed class NestedPrefab : MonoBehaviour, INestedPrefab
    {
        private GameObject _cachedGameObject;
        private Transform _cachedTransform;
        private Prefab _cachedPrefab;
        private GameObject _cachedRoot;

        public Prefab Prefab { get { if (_cachedPrefab == null && this != null) { _cachedPrefab = GetComponent<Prefab>(); } return _cachedPrefab; } }

        public GameObject Asset { get { if (Prefab) return Prefab.Asset; else return null; } }
        public string AssetGuid { get { return Prefab ? Prefab.AssetGuid : string.Empty; } }

        public Object Object { get { return this; } }

        public GameObject GameObject { get { if (this != null && _cachedGameObject == null) { _cachedGameObject = gameObject; } return _cachedGameObject; } }

        public Transform Transform { get { if (this != null && _cachedTransform == null) { _cachedTransform = transform; } return _cachedTransform; } }

        public IReferenceCollection ReferenceCollection { get { if (Prefab == null) { return null; } else { return Prefab.ReferenceCollection; } } }

        void OnEnable() {
            // Destroys itself in play mode, so these components exist only while editing.
            if (Application.isPlaying) {
                // Play mode not supported
                Destroy(this);
                return;
            }

            hideFlags = Config.DEFAULT_HIDEFLAGS;

            // Make sure there can only be one instance
            var components = GetComponents<NestedPrefab>();
            // Keeps the first non-null component and destroys every other copy, even within
            // assets; unlike Prefab and Guid, it does not prefer a copy holding data.
            if (components.Length > 1) {
                Debug.LogError("Manually adding a Nested Prefab component is not allowed to prevent corruption of prefabs.");
                var component = components.FirstOrDefault(c => c != null);

                for (int i = components.Length - 1; i > -1; i--) {
                    if (components[i] != component) {
                        DestroyImmediate(components[i], true);
                    }
                }
            }
        }
    }
}
