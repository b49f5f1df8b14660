/*
 * Tags a GameObject as a prefab instance, holding a serialized prefab id, the guid of its source
 * asset, a reference collection and a connection flag. The asset object is resolved through the
 * static GetAssetForPrefab delegate and cached until OverrideAsset changes the guid. Other lookups
 * are cached lazily, and OnEnable strips duplicate copies of the component.
 */
using System.Linq;
using UnityEngine;

namespace BrisaFen.Editor.Prefabs
{
    [ExecuteInEditMode]
    public sealed class Prefab : MonoBehaviour, IPrefab
    {
        public delegate GameObject GetAsset(string guid);
        /// <summary>
        /// Asset stays null while this delegate is unassigned; it receives AssetGuid and a non-null
        /// result is cached.
        /// </summary>
        public static GetAsset GetAssetForPrefab;

        [SerializeField][HideInInspector()]
        private string _guid;

        [SerializeField][HideInInspector()]
        private ReferenceCollection _referenceCollection;

        [SerializeField][HideInInspector()]
        private string _assetGuid;
        private GameObject _cachedAsset;

        [SerializeField][HideInInspector()]
        private bool _isConnected = true;

        private static int _postprocessPrefabGuidDepthLimit = int.MaxValue;
        public static int PostprocessPrefabGuidDepthLimit { get { return Prefab._postprocessPrefabGuidDepthLimit; } set { Prefab._postprocessPrefabGuidDepthLimit = value; } }

        private Guid _cachedObjectGuid;
        private Transform _cachedTransform;
        private GameObject _cachedGameObject;
        private GameObject _cachedRoot;

        public Object Object { get { return this; } }

        public IReferenceCollection ReferenceCollection {
            get {
                // Creates the collection on first access and links it back to this Prefab,
                // relinking whenever its Prefab reads null.
                if(_referenceCollection == null) {
                    _referenceCollection = new ReferenceCollection();
                    _referenceCollection.Prefab = this;
                }
                else if(_referenceCollection.Prefab == null) {
                    _referenceCollection.Prefab = this;
                }
                return _referenceCollection;
            }
        }

        /// <summary>
        /// The setter stores the flag either way, but the getter reports it only when
        /// Config.USE_CUSTOM_CONNECT is on.
        /// </summary>
        public bool IsConnected { get { return Config.USE_CUSTOM_CONNECT ? _isConnected : true; } set { if (value != _isConnected) { _isConnected = value; } } }

        /// <summary>
        /// A null result is not cached, so each read calls the delegate again until it returns an
        /// asset.
        /// </summary>
        public GameObject Asset { get { if (_cachedAsset == null && GetAssetForPrefab != null) { _cachedAsset = GetAssetForPrefab(AssetGuid); } return _cachedAsset; } }
        public string AssetGuid { get { return _assetGuid; } }

        public string PrefabGuid { get { return _guid; } }

        public Guid ObjectGuid { get { if (_cachedObjectGuid == null && this != null) { _cachedObjectGuid = GetComponent<Guid>(); } return _cachedObjectGuid; } }

        public Transform Transform { get { if (_cachedTransform == null && this != null) { _cachedTransform = transform; } return _cachedTransform; } }
        public GameObject GameObject { get { if (_cachedGameObject == null && this != null) { _cachedGameObject = gameObject; } return _cachedGameObject; } }

        public void OverrideAsset(string assetGuid) {
            _assetGuid = assetGuid;
            // Clearing the cache makes the next Asset read resolve the new guid.
            _cachedAsset = null;
        }

        public void CreateGuid() {
            // Uses the Guid component's helper, which returns a new System.Guid as a string.
            _guid = Guid.NewGuid();
        }

        public void CopyFrom(Prefab other) {
            _guid = other.PrefabGuid;
        }

        public void OverrideGuid(string value) {
            _guid = value;
        }

        public void ResetGuid() {
            // An empty prefab id makes Guid equality fall back to comparing object ids alone.
            _guid = string.Empty;
        }

        void OnEnable() {
            if (Application.isPlaying) {
                // Play mode not supported
                Destroy(this);
                return;
            }

            hideFlags = Config.DEFAULT_HIDEFLAGS;

            // Make sure there can only be one instance
            var components = GetComponents<Prefab>();
            if (components.Length > 1) {
                Debug.LogError("Manually adding a Prefab component is not allowed to prevent corruption of prefabs.");

                // Prefers a copy that already names a source asset, else the first non-null copy.
                var component = components.FirstOrDefault(p => p != null && !string.IsNullOrEmpty(p._assetGuid));

                if (component == null) {
                    component = components.FirstOrDefault(p => p != null);
                }

                for (int i = components.Length - 1; i > -1; i--) {
                    if (components[i] != component) {
                        DestroyImmediate(components[i], true);
                    }
                }
            }
        }
    }
}
