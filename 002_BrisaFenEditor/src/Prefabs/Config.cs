/*
 * Fixed switches for the prefab components, kept as static readonly values read where they are
 * used.
 */
using UnityEngine;

namespace BrisaFen.Editor.Prefabs
{
    public static class Config
    {
        public static readonly bool STRICT = false;
        public static readonly bool RETHROW = false;
        public static readonly bool VERBOSE = false;

        public static readonly bool DEBUG_WARNING = false;
        public static readonly bool DEBUG_ERROR = true;
        /// <summary>
        /// Gates the info log in Guid.OverrideGuid.
        /// </summary>
        public static readonly bool DEBUG_INFO = false;
        public static readonly bool DEBUG_EXCEPTION = true;

        public static readonly bool USE_HTML_TAGS = false;

        public static readonly bool APPLY_CHANGES_TO_ASSET = true;
        public static readonly bool DELAY_APPLY_CHANGES = true;
        public static readonly bool APPLY_OVERRIDES_TO_ASSET = true;

        public static readonly bool RELOAD_DISCONNECTED_PREFAB_INSTANCES = false;
        public static readonly bool DISCONNECT_PREFAB_INSTANCES = false;

        public static readonly bool USE_CUSTOM_LABELS = false;
        /// <summary>
        /// When false, Prefab.IsConnected always reports true whatever its stored flag holds.
        /// </summary>
        public static readonly bool USE_CUSTOM_CONNECT = false;

        /// <summary>
        /// Applied in OnEnable by Guid, NestedPrefab and Prefab, so those components stay hidden in
        /// the Inspector and cannot be edited there.
        /// </summary>
        public static readonly HideFlags DEFAULT_HIDEFLAGS = HideFlags.HideInInspector | HideFlags.NotEditable;
    }
}
