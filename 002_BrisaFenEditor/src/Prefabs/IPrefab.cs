/*
 * Describes a prefab instance: its scene objects, source asset and GUIDs, reference collection and
 * a settable connection flag. PrefabOverrides resolves override paths through PrefabGuid and
 * Transform.
 */
using UnityEngine;

namespace BrisaFen.Editor.Prefabs {
    public interface IPrefab {
        Object Object { get; }

        Transform Transform { get; }

        GameObject GameObject { get; }

        IReferenceCollection ReferenceCollection { get; }

        bool IsConnected { get; set; }

        GameObject Asset { get; }

        string AssetGuid { get; }

        string PrefabGuid { get; }

        Guid ObjectGuid { get; }
    }
}
