using System.Collections.Generic;
using BrisaFen.Editor;
using BrisaFen.Editor.Prefabs;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Guid = BrisaFen.Editor.Prefabs.Guid;

public class PrefabTests
{
    readonly Scenes.PrefabScene scene;

    public PrefabTests() {
        Host.Reset(false);
        scene = Scenes.BuildPrefabs();
    }

    /// <summary>
    /// A second instance of the nested prefab under the outer one, with a copy of the label.
    /// </summary>
    Guid Twin(out Prefab twinPrefab) {
        var twin = Scenes.Child("Kid (2)", scene.outer.transform, true, typeof(Prefab), typeof(NestedPrefab));
        twinPrefab = twin.GetComponent<Prefab>();
        // The twin gets the same asset guid as the first kid, but the next line gives it a prefab
        // guid of its own. So its label and scene.label share an id while their enclosing prefab
        // guids differ.
        twinPrefab.OverrideAsset("kid-asset");
        twinPrefab.CreateGuid();
        var label = Scenes.Child("Label", twin.transform, true, typeof(Guid)).GetComponent<Guid>();
        label.CopyFrom(scene.label);
        return label;
    }

    PrefabOverrides Overrides() {
        return scene.nested.gameObject.AddComponent<PrefabOverrides>();
    }

    [Fact]
    public void Guid_ComparesIdsAndTheEnclosingPrefabGuids() {
        // Equal ids are not enough: both == and AreEqual also compare the guids of the enclosing
        // prefabs, which differ until the twin's prefab copies the kid's.
        var twin = Twin(out var twinPrefab);
        var root = scene.outer.transform;
        Assert.Equal(scene.label.Value, twin.Value);
        Assert.False(scene.label == twin);
        Assert.False(Guid.AreEqual(scene.label, twin, root));

        twinPrefab.CopyFrom(scene.nested);
        Assert.True(scene.label == twin);
        Assert.True(Guid.AreEqual(scene.label, twin, root));

        twinPrefab.ResetGuid();
        Assert.True(scene.label == twin);
        twinPrefab.CreateGuid();

        // deep carries the label's id but sits under one more prefab, Deeper, inside the kid, so
        // its chain of prefab guids up to the root is longer and AreEqual fails.
        var deeper = Scenes.Child("Deeper", scene.label.transform.parent, true, typeof(Prefab));
        deeper.GetComponent<Prefab>().CreateGuid();
        var deep = Scenes.Child("Label", deeper.transform, true, typeof(Guid)).GetComponent<Guid>();
        deep.CopyFrom(scene.label);
        Assert.False(Guid.AreEqual(deep, scene.label, root));
        // loose is not under the root at all, yet its prefab copies the kid's guid, so its label's
        // chain matches scene.label's and AreEqual holds.
        var loose = new GameObject("Kid (3)", typeof(Prefab));
        loose.GetComponent<Prefab>().CopyFrom(scene.nested);
        var looseLabel = Scenes.Child("Label", loose.transform, true, typeof(Guid)).GetComponent<Guid>();
        looseLabel.CopyFrom(scene.label);
        Assert.True(Guid.AreEqual(looseLabel, scene.label, root));

        twin.OverrideGuid("other");
        twinPrefab.CopyFrom(scene.nested);
        Assert.False(scene.label == twin);
        Assert.False(Guid.AreEqual(scene.label, twin, root));
    }

    [Fact]
    public void Guid_ASecondGuidIsRemovedKeepingTheOneHoldingAnId() {
        var gameObject = new GameObject("Box");
        // The second Guid gets an id before the object is activated; after activation only that
        // holder is left, although it was added second.
        gameObject.SetActive(false);
        gameObject.AddComponent<Guid>();
        var holder = gameObject.AddComponent<Guid>();
        holder.CreateGuid();
        gameObject.SetActive(true);
        Assert.Same(holder, Assert.Single(gameObject.GetComponents<Guid>()));

        var empty = new GameObject("Crate", typeof(Guid), typeof(Guid));
        Assert.Single(empty.GetComponents<Guid>());
    }

    [Fact]
    public void EditorComponents_RemoveThemselvesInPlayMode() {
        // With Host.Reset(true) none of these components, PrefabOverrides included, remains on the
        // kid, so no MonoBehaviour is found.
        Host.Reset(true);
        var gameObject = new GameObject("Kid", typeof(Guid), typeof(Prefab), typeof(NestedPrefab));
        gameObject.transform.parent = new GameObject("Castle", typeof(Prefab)).transform;
        gameObject.AddComponent<PrefabOverrides>();
        Assert.Empty(gameObject.GetComponents<MonoBehaviour>());
    }

    [Fact]
    public void Prefab_CachesItsAssetUntilOverriddenAndMakesItsReferenceCollection() {
        var other = new GameObject("OtherAsset");
        int lookups = 0;
        // The counter shows a single lookup: the Prefab and its NestedPrefab hand back the cached
        // asset until OverrideAsset changes the guid, and the next read then looks up
        // "other-asset" anew.
        Prefab.GetAssetForPrefab = guid => { lookups++; return guid == "kid-asset" ? scene.kidAsset : other; };
        Assert.Same(scene.kidAsset, scene.nestedPrefab.Asset);
        Assert.Same(scene.kidAsset, scene.nested.Asset);
        Assert.Equal(1, lookups);
        scene.nested.OverrideAsset("other-asset");
        Assert.Same(other, scene.nested.Asset);
        Assert.Equal("other-asset", scene.nestedPrefab.AssetGuid);

        Prefab.GetAssetForPrefab = null;
        scene.nested.OverrideAsset("kid-asset");
        Assert.Null(scene.nested.Asset);

        // The collection points back at its Prefab and is made once, then reused; IsConnected
        // reads true even after it is set to false.
        Assert.Same(scene.nested, scene.nestedPrefab.ReferenceCollection.Prefab);
        Assert.Same(scene.nested.ReferenceCollection, scene.nested.ReferenceCollection);
        scene.nested.IsConnected = false;
        Assert.True(scene.nested.IsConnected);
    }

    [Fact]
    public void PrefabAndNestedPrefab_OnePerObject() {
        var gameObject = new GameObject("Kid");
        // Both pairs are added while the object is inactive. On activation the Prefab holding an
        // asset guid stays, and of the two NestedPrefabs the first added stays.
        gameObject.SetActive(false);
        gameObject.AddComponent<Prefab>();
        var linked = gameObject.AddComponent<Prefab>();
        linked.OverrideAsset("kid-asset");
        var first = gameObject.AddComponent<NestedPrefab>();
        gameObject.AddComponent<NestedPrefab>();
        gameObject.SetActive(true);
        Assert.Same(linked, Assert.Single(gameObject.GetComponents<Prefab>()));
        Assert.Same(first, Assert.Single(gameObject.GetComponents<NestedPrefab>()));
        Assert.Same(scene.kidAsset, first.Asset);
    }

    [Fact]
    public void NestedPrefab_WithoutAPrefabGivesNullAndEmpty() {
        var nested = new GameObject("Loose", typeof(NestedPrefab)).GetComponent<NestedPrefab>();
        Assert.Null(nested.Prefab);
        Assert.Null(nested.Asset);
        Assert.Equal(string.Empty, nested.AssetGuid);
        Assert.Null(nested.ReferenceCollection);
    }

    [Fact]
    public void PrefabOverrides_RecordsAddGetAndRemove() {
        var overrides = Overrides();
        var path = new[] { scene.label.Value };
        // Records are keyed by object path, component name and property path; adding the same
        // triple again hands back the first record rather than a duplicate.
        var added = overrides.AddPrefabOverride(path, "Text", "m_Text");
        Assert.Same(added, overrides.AddPrefabOverride(path, "Text", "m_Text"));
        overrides.AddPrefabOverride(path, "Text", "m_Color");
        overrides.AddPrefabOverride(path, "GameObject", "m_IsActive");
        Assert.Equal(new[] { path }, overrides.GetObjects());
        Assert.Equal(new[] { "Text", "GameObject" }, overrides.GetComponents(path));
        Assert.Equal(2, overrides.GetProperties(path, "Text").Length);
        Assert.Same(added, overrides.GetPrefabOverride(path, "Text", "m_Text"));
        // Each component name is followed by its property paths, each on its own line indented
        // four spaces, in the order they were added.
        Assert.Equal("Text\n    m_Text\n    m_Color\nGameObject\n    m_IsActive", overrides.GetObjectOverrides(path));
        // These are the object, component and property indexes in the serialized arrays: the label
        // path is object 0, Text is its component 0, and m_Color, added second under Text, is
        // property 1.
        Assert.Equal("_overrideObjects.Array.data[0]._overrideComponents.Array.data[0]._overrideProperties.Array.data[1]",
            overrides.GetSerializedPrefabOverride(path, "Text", "m_Color"));

        Assert.True(overrides.GetObjectIsExpanded(path));
        overrides.SetObjectIsExpanded(path, false);
        overrides.SetComponentIsExpanded(path, "Text", false);
        Assert.False(overrides.GetObjectIsExpanded(path));
        Assert.False(overrides.GetComponentIsExpanded(path, "Text"));
        Assert.True(overrides.GetComponentIsExpanded(path, "GameObject"));

        var unknown = new[] { "nothing" };
        Assert.Null(overrides.GetComponents(unknown));
        Assert.Null(overrides.GetProperties(path, "Image"));
        Assert.Equal(string.Empty, overrides.GetObjectOverrides(unknown));
        Assert.Equal(string.Empty, overrides.GetSerializedPrefabOverride(path, "Text", "m_Font"));
        Assert.False(overrides.GetObjectHasOverride(unknown));
        Assert.False(overrides.GetComponentIsExpanded(unknown, "Text"));

        // A component stays while it still has a property and goes with its last one; Count
        // reaches 0 once every property is removed.
        overrides.RemovePrefabOverride(path, "Text", "m_Text");
        Assert.Equal(new[] { "Text", "GameObject" }, overrides.GetComponents(path));
        overrides.RemovePrefabOverride(path, "Text", "m_Color");
        Assert.Equal(new[] { "GameObject" }, overrides.GetComponents(path));
        overrides.RemovePrefabOverride(path, "GameObject", "m_IsActive");
        Assert.Equal(0, overrides.Count);
    }

    [Fact]
    public void PrefabOverrides_ResolvesTargetsAndHandsOnEachProperty() {
        // Hat is a prefab nested inside the label, so reaching Feather takes a path of two parts:
        // Hat's prefab guid, then Feather's id.
        var inner = Scenes.Child("Hat", scene.label.transform, true, typeof(Prefab), typeof(NestedPrefab)).GetComponent<Prefab>();
        inner.CreateGuid();
        var feather = Scenes.Child("Feather", inner.transform, true, typeof(Guid), typeof(Text)).GetComponent<Guid>();
        feather.CreateGuid();
        var overrides = Overrides();
        var deepPath = new[] { inner.PrefabGuid, feather.Value };
        Assert.Same(feather.gameObject, PrefabOverrides.GetObjectAtPath(overrides, deepPath));
        // An empty path resolves to the object holding the overrides, here the kid; a null path,
        // or one whose first part matches nothing, gives null.
        Assert.Same(scene.nested.gameObject, PrefabOverrides.GetObjectAtPath(overrides, new string[0]));
        Assert.Null(PrefabOverrides.GetObjectAtPath(overrides, new[] { "nothing", feather.Value }));
        Assert.Null(PrefabOverrides.GetObjectAtPath(overrides, null));

        var labelPath = new[] { scene.label.Value };
        overrides.AddPrefabOverride(labelPath, "Image", "m_Sprite");
        overrides.AddPrefabOverride(labelPath, "Text", "m_Text");
        overrides.AddPrefabOverride(labelPath, "GameObject", "m_IsActive");
        // Five records go in but only three reach the callback: Image m_Sprite and the record on
        // the missing path produce no call. The missing path still takes object index 1.
        overrides.AddPrefabOverride(new[] { "missing" }, "Text", "m_Text");
        overrides.AddPrefabOverride(deepPath, "Text", "m_Color");
        var seen = new List<string>();
        // The callback gets the target, the property record and its serialized path; the target is
        // the named component, or the GameObject itself for "GameObject".
        overrides.ForEachProperty((target, o, path) => seen.Add(target.name + " " + target.GetType().Name + " " + o.Path + " " + path));
        Assert.Equal(new[] {
            "Label Text m_Text " + overrides.GetSerializedPrefabOverride(labelPath, "Text", "m_Text"),
            "Label GameObject m_IsActive " + overrides.GetSerializedPrefabOverride(labelPath, "GameObject", "m_IsActive"),
            "Feather Text m_Color " + overrides.GetSerializedPrefabOverride(deepPath, "Text", "m_Color"),
        }, seen);
        // The deep path was recorded third, after the label and the missing path, so its object
        // index is 2.
        Assert.EndsWith("data[2]._overrideComponents.Array.data[0]._overrideProperties.Array.data[0]", seen[2]);
    }

    [Fact]
    public void PrefabOverrides_StaysOnlyOnANestedPrefabInsideAnotherPrefab() {
        // On the outer prefab, which is not nested, the component logs the reason and removes
        // itself.
        string log = Log.Capture(() => scene.outer.gameObject.AddComponent<PrefabOverrides>());
        Assert.Contains("PrefabOverrides can only be added to a nested prefab", log);
        Assert.Null(scene.outer.GetComponent<PrefabOverrides>());

        var noPrefab = Scenes.Child("Plain", scene.outer.transform, true, typeof(NestedPrefab));
        // It is also removed from an object with no Prefab, from one with no NestedPrefab, and
        // from a nested prefab under a parent that is no prefab. AddComponent still returns the
        // component, but the object no longer has it.
        Assert.Null(noPrefab.AddComponent<PrefabOverrides>().GetComponent<PrefabOverrides>());
        var notNested = Scenes.Child("Plain", scene.outer.transform, true, typeof(Prefab));
        Assert.Null(notNested.GetComponent<Prefab>().gameObject.AddComponent<PrefabOverrides>().GetComponent<PrefabOverrides>());
        var outside = Scenes.Child("Outside", new GameObject("Folder").transform, true, typeof(Prefab), typeof(NestedPrefab));
        outside.AddComponent<PrefabOverrides>();
        Assert.Null(outside.GetComponent<PrefabOverrides>());

        var kept = Overrides();
        Overrides();
        Assert.Same(kept, Assert.Single(scene.nested.GetComponents<PrefabOverrides>()));
    }

    [Fact]
    public void Console_MessagesReachTheLog() {
        string log = Log.Capture(() => {
            // LogFormat fills the numbered placeholders, and LogWarning prefixes the text with
            // "Warning: " and keeps its newlines.
            BrisaFen.Console.LogFormat("Override guid {0} with {1}.", "a", "b");
            BrisaFen.Console.LogWarning("line one\nline two");
        });
        Assert.Contains("Override guid a with b.", log);
        Assert.Contains("Warning: line one\nline two", log);
    }

    [Fact]
    public void CoroutineContainer_IsFoundOrMadeHiddenAndReused() {
        // The first call makes a container hidden with HideAndDontSave, and a later call returns
        // that same one; after a reset, a container already in the scene is found instead.
        var container = CoroutineContainer.GetContainer();
        Assert.Equal(HideFlags.HideAndDontSave, container.gameObject.hideFlags);
        Assert.Same(container, CoroutineContainer.GetContainer());

        Host.Reset(false);
        var inScene = new GameObject("Coroutines", typeof(CoroutineContainer)).GetComponent<CoroutineContainer>();
        Assert.Same(inScene, CoroutineContainer.GetContainer());
    }
}
