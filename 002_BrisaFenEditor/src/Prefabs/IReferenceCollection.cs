/*
 * Exposes the Prefab that a collection of references belongs to.
 */
namespace BrisaFen.Editor.Prefabs {
    public interface IReferenceCollection {
        Prefab Prefab { get; }
    }
}
