/*
 * Gives a GameObject a persistent string id used to match objects across prefab instances. The id
 * is serialized, while links to a Prefab on the same object and to the nearest Prefab above it are
 * cached lazily in unserialized fields. Equality combines the id with the prefab id of that own or
 * parent Prefab, while AreEqual walks the IPrefab ancestor chains of both objects instead.
 * OnEnable prepares the component in edit mode and removes duplicates.
 */
using System;
using System.Linq;
using UnityEngine;

namespace BrisaFen.Editor.Prefabs
{
    [ExecuteInEditMode]
    public sealed class Guid : MonoBehaviour
    {
        [SerializeField][HideInInspector()]
        private string _guid;

        public string Value { get { return _guid; } private set { _guid = value; } }

        [HideInInspector()]
        private Prefab _prefab;
        private Prefab _cachedParentPrefab;

        [HideInInspector()]
        private bool _isCached = false;
        [HideInInspector()]
        private bool _hasPrefab;

        private Prefab _parentPrefab;

        public Prefab PrefabOrParentPrefab { get { return Prefab ?? this.ParentPrefab; } }

        public Prefab Prefab {
            get {
                // Re-caches when nothing is cached yet, or when a Prefab was found before but the
                // reference now compares null, as after that component is destroyed; a missing
                // Prefab stays cached as null.
                if (!_isCached || (_hasPrefab && _prefab == null)) {
                    Cache();
                }

                return _prefab;
            } private set { _prefab = value; }
        }

        /// <summary>
        /// Searches from the parent upward, never this object; a found Prefab is kept until it
        /// compares null, and a null result is searched again on the next read.
        /// </summary>
        public Prefab ParentPrefab { get { if (_cachedParentPrefab == null) { _cachedParentPrefab = this.GetParentPrefab(); } return _cachedParentPrefab; } private set { _cachedParentPrefab = value; } }
        
        public static bool operator == (Guid a, Guid b) {
            if ((object)a == (object)b) {
                return true;
            }

            if ((object)a == null || (object)b == null) {
                return false;
            }

            // Ids count only within one prefab context: when both sides resolve to Prefabs of the
            // same asset with non-empty prefab ids, those prefab ids must match too; otherwise,
            // e.g. with no Prefab or an empty PrefabGuid, the plain Value comparison decides.
            if (a.PrefabOrParentPrefab != null &&
                b.PrefabOrParentPrefab != null &&
                a.PrefabOrParentPrefab.AssetGuid == b.PrefabOrParentPrefab.AssetGuid &&
                !string.IsNullOrEmpty(a.PrefabOrParentPrefab.PrefabGuid) &&
                !string.IsNullOrEmpty(b.PrefabOrParentPrefab.PrefabGuid)) {

                if (a.Value == b.Value && a.PrefabOrParentPrefab.PrefabGuid == b.PrefabOrParentPrefab.PrefabGuid) {
                    return true;
                }
                return false;
            }

            return a.Value == b.Value;
        }
        public static bool operator != (Guid a, Guid b) {
            return !(a == b);
        }

        public static string NewGuid() {
            return System.Guid.NewGuid().ToString();
        }

        public static bool AreEqual(Guid a, Guid b, Transform root) {
            if ((object)a == (object)b) {
                return true;
            }

            // This uses the class's own operator, so only null references fail here.
            if (a == null || b == null) {
                return false;
            }

            if (a.Value != b.Value) {
                return false;
            }

            // An object sitting at the root needs no ancestor check once the ids match.
            if (a.transform == root || b.transform == root) {
                return true;
            }

            IPrefab prefabA;
            IPrefab prefabB;
            // Steps both ancestor chains one Prefab at a time in lockstep, stopping at the root or
            // when either chain ends; only two differing non-empty prefab ids reject the pair, so
            // chains of different length can still match.
            for (prefabA = GetParentPrefab(a.transform), prefabB = GetParentPrefab(b.transform); prefabA != null && prefabB != null; prefabA = GetParentPrefab(prefabA.Transform), prefabB = GetParentPrefab(prefabB.Transform)) {
                if (prefabA.Transform == root || prefabB.Transform == root) {
                    break;
                }

                if (prefabA.PrefabGuid != prefabB.PrefabGuid &&
                    !string.IsNullOrEmpty(prefabA.PrefabGuid) && !string.IsNullOrEmpty(prefabB.PrefabGuid)) {
                    return false;
                }
            }

            return true;
        }

        private static IPrefab GetParentPrefab(Transform transform) {
            IPrefab prefab = null;

            Transform parent = transform.parent;
            while (parent != null) {
                prefab = parent.GetComponent<IPrefab>();

                if (prefab != null) {
                    return prefab;
                }

                parent = parent.parent;
            }

            return null;
        }

        public override bool Equals(object obj) {
            Guid other = obj as Guid;

            if (other == null) { return false; }

            if (this.Prefab != null && other.Prefab != null) {
                return this.Value == other.Value && this.Prefab.PrefabGuid == other.Prefab.PrefabGuid;
            }

            // Without a Prefab on both sides, Unity's own object equality must hold as well as a
            // matching Value.
            return base.Equals(obj) && this.Value == other.Value;
        }

        public bool Equals(Guid guid) {
            if (guid == null) { return false; }

            if (this.Prefab != null && guid.Prefab != null) {
                return this.Value == guid.Value && Prefab.PrefabGuid == guid.Prefab.PrefabGuid;
            }

            return base.Equals(guid) && this.Value == guid.Value;
        }

        public override int GetHashCode() {
            // Equals always requires matching Value, so hashing only Value keeps equal Guids
            // hashing alike; a null id hashes to 0.
            return Value == null ? 0 : Value.GetHashCode();
        }

        public void OverrideGuid(string value) {
            if (Config.DEBUG_INFO) {
                Console.LogFormat("Override guid {0} with {1}.", Value, value);
            }
            this.Value = value;
        }

        public void CreateGuid() {
            _guid = NewGuid();
        }

        public void CopyFrom(Guid other) {
            this.Value = other.Value;
        }

        private void Cache() {
            _isCached = true;
            _prefab = GetComponent<Prefab>();
            _hasPrefab = _prefab != null;
        }

        void OnEnable() {
            if(Application.isPlaying) {
                // Play mode not supported
                Destroy(this);
                return;
            }

            hideFlags = Config.DEFAULT_HIDEFLAGS;

            Cache();

            // Make sure there is only one instance
            var components = GetComponents<Guid>();
            // Keeps the first Guid with a non-empty id, else the first non-null one, and destroys
            // the rest, on assets too because the second argument allows it.
            if (components.Length > 1) {
                Debug.LogError("Manually adding a Guid component is not allowed to prevent corruption of prefabs.");

                var component = components.FirstOrDefault(g => g != null && !string.IsNullOrEmpty(g._guid));

                if (component == null) {
                    component = components.FirstOrDefault(g => g != null);
                }

                for (int i = components.Length - 1; i > -1; i--) {
                    // Casting to object compares references; the custom == would treat two
                    // duplicates with the same Value as one and keep both.
                    if ((object)components[i] != (object)component) {
                        DestroyImmediate(components[i], true);
                    }
                }
            }
        }

        private Prefab GetParentPrefab() {
            Transform parent = transform.parent;

            Prefab parentPrefab = null;
            while (parent != null) {
                parentPrefab = parent.GetComponent<Prefab>();
                if (parentPrefab != null) {
                    return parentPrefab;
                }

                parent = parent.parent;
            }

            return null;
        }
    }
}
