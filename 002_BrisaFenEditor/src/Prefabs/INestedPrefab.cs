/*
 * Describes a prefab that sits nested inside another, exposing its source asset and GUID, its
 * scene objects and its reference collection.
 */
using UnityEngine;

namespace BrisaFen.Editor.Prefabs {
    public interface INestedPrefab {
        string AssetGuid { get; }

        Prefab Prefab { get; }

        GameObject Asset { get; }

        Object Object { get; }

        GameObject GameObject { get; }

        Transform Transform { get; }

        IReferenceCollection ReferenceCollection { get; }
    }
}
