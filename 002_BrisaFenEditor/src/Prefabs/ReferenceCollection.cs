/*
 * Holds a serialized list of GameObject references belonging to a Prefab. The Prefab link is
 * excluded from serialization, so it stays null after loading until it is assigned again.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

namespace BrisaFen.Editor.Prefabs {
    [Serializable]
    internal sealed class ReferenceCollection : IReferenceCollection {
        [NonSerialized]
        private Prefab _prefab;

        [SerializeField]
        List<GameObject> _collection = new List<GameObject>();

        int _hasCachedValidation = -1;
        bool _cachedGetIsValid = true;

        public Prefab Prefab {
            get { return _prefab; }
            set { _prefab = value; }
        }

        /// <summary>
        /// Writes one line per entry with its name, instance ID and Guid component, or "null" for a
        /// destroyed or missing entry. Returns an empty string when the list itself is null.
        /// </summary>
        public override string ToString() {
            return _collection == null ? string.Empty :
                string.Join("\n", _collection.Select(g => 
                    g != null ? g.name + "(" + g.GetInstanceID() + ") [" + g.GetComponent<Guid>() + "]" : "null").ToArray());
        }
    }
}
