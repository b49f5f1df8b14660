/*
 * Supplies one shared container component on demand: the cached instance, else one found among
 * loaded objects, else a new hidden GameObject that is never saved.
 */
using UnityEngine;

namespace BrisaFen.Editor
{
    public sealed class CoroutineContainer : MonoBehaviour
    {
        private static CoroutineContainer _container;

        public static CoroutineContainer GetContainer() {

            // Unity's null check also treats a destroyed container as missing.
            if (_container == null) {

                _container = FindObjectOfType<CoroutineContainer>();

                if (_container == null) {
                    var root = new GameObject("CoroutineUtility");
                    _container = root.AddComponent<CoroutineContainer>();

                    root.hideFlags = HideFlags.HideAndDontSave;
                }
            }

            return _container;
        }
    }
}
