using System;
using System.Linq;
using BrisaFen.Editor;
using BrisaFen.Editor.Prefabs;
using UnityEngine;
using UnityEngine.UI;
using Guid = BrisaFen.Editor.Prefabs.Guid;

/// <summary>
/// The start: builds the scenes in code, as Unity would load them, and plays them frame by frame
/// on the Unity stand-in, printing what a player or an editor user would see.
/// </summary>
public static class Program
{
    public static void Main() {
        // Each Reset destroys every leftover object and restores time, input, ad and volume state;
        // true runs the scene in play mode.
        Host.Reset(true);
        PlayUi(Scenes.BuildUi());
        Host.Reset(true);
        PlayTutorial(Scenes.BuildTutorial());
        // false turns Application.isPlaying off, so the prefab scene is built and edited as in the
        // editor.
        Host.Reset(false);
        EditPrefabs(Scenes.BuildPrefabs());
    }

    static void PlayUi(Scenes.UiScene scene) {
        Console.WriteLine("== AdvText");
        // Host.Frame calls Start on each enabled behaviour the first time it sees it, so this
        // frame gets the scene started before the text is given.
        Host.Frame(0.06f);
        var text = scene.advText.GetComponent<Text>();
        scene.advText.SetText("SLAM!");
        // Five frames of 0.06 s cover 0.3 s of game time, with the text read after each one.
        for (int i = 0; i < 5; i++) {
            Host.Frame(0.06f);
            Console.WriteLine("printing: " + text.text);
        }
        // The text is read straight after this call and again one frame later, to separate what
        // the call itself sets from what the next frame changes.
        scene.advText.SetText("SLIM!", false);
        Console.WriteLine("replaced: " + text.text);
        Host.Frame(0.06f);
        Console.WriteLine("a moment later: " + text.text);
        scene.advText.Bulge(true);
        for (int i = 0; i < 4; i++) {
            Host.Frame(0.1f);
            Console.WriteLine("bulge: scale " + scene.advText.transform.localScale + ", colour " + text.color);
        }
        scene.advText.DoFade();
        for (int i = 0; i < 5; i++) {
            Host.Frame(0.1f);
            // fadeAfter 0.1 and fadeSpeed 4 come from BuildUi; these five 0.1 s frames span 0.5 s.
            Console.WriteLine("fade: alpha " + text.color.a.ToString("F2"));
        }

        Console.WriteLine("== Advert");
        scene.advert.Show(() => Console.WriteLine("reward callback: +50 coins"));
        var image = scene.advert.GetComponent<Image>();
        for (int i = 0; i < 3; i++) {
            Host.Frame(0.1f);
            Console.WriteLine("volume " + AudioListener.volume + ", time scale " + Time.timeScale + ", backdrop " + (image.enabled ? "alpha " + image.color.a.ToString("F2") : "hidden") + ", ad button " + (scene.adButton.activeSelf ? "shown" : "hidden"));
        }

        Console.WriteLine("== BackButton");
        scene.backTrigger.triggers.Add(new UnityEngine.EventSystems.EventTrigger.Entry { eventID = UnityEngine.EventSystems.EventTriggerType.PointerUp });
        scene.backTrigger.triggers[0].callback.AddListener(data => Console.WriteLine("pointer-up: back to the menu"));
        // Escape reads as down during the next frame only, so of the two frames below just the
        // first sees it.
        Host.PressKey(KeyCode.Escape);
        Host.Frame(0.1f);
        Host.Frame(0.1f);

        Console.WriteLine("== ButtonText");
        var label = scene.buttonText.subTransform;
        // OnPressDown is called twice before OnPressUp, so the printout shows what a repeated
        // press does to the label's position.
        scene.buttonText.OnPressDown();
        Console.WriteLine("down: label at " + label.localPosition);
        scene.buttonText.OnPressDown();
        Console.WriteLine("down again: label at " + label.localPosition);
        scene.buttonText.OnPressUp();
        Console.WriteLine("up: label at " + label.localPosition);

        Console.WriteLine("== CharSelectPlayer");
        foreach (var body in scene.preview.GetComponentsInChildren<Rigidbody>(true)) {
            Console.WriteLine(body.name + (body.gameObject.activeSelf ? "" : " (inactive)") + ": kinematic " + body.isKinematic);
        }
    }

    /// <summary>
    /// The prompt and tapUI position appear only while TutorialText is active, and "paused" only
    /// when the time scale is exactly 0.
    /// </summary>
    static void Status(Scenes.TutorialScene scene, string step) {
        var prompt = scene.tutorial.tutorialText;
        Console.WriteLine(step + ": state " + Tutorial.state
            + (prompt.gameObject.activeSelf ? ", prompt \"" + prompt.text + "\" at " + scene.tapUI.anchoredPosition : ", no prompt")
            + (Time.timeScale == 0f ? ", paused" : ", time scale " + Time.timeScale.ToString("F2"))
            + ", player at " + scene.player.transform.position + ", quest " + Quest.CurrentProgress);
    }

    static void PlayTutorial(Scenes.TutorialScene scene) {
        Console.WriteLine("== Tutorial");
        var player = scene.player;
        player.velocity = new Vector3(4f, 0f, 0f);
        // RunUntil stops after 30 s of unscaled time at most, so the status line prints even if
        // the condition never held.
        Scenes.RunUntil(() => Tutorial.state == 2 && scene.tapUI.gameObject.activeSelf);
        Status(scene, "kid appears");
        scene.tutorial.NextState();
        Tutorial.SlamBaby();
        Tutorial.SlamBaby();
        Host.Frame(0.05f);
        Status(scene, "tap");
        Scenes.RunUntil(() => Tutorial.state == 4);
        Status(scene, "resumed");
        player.ResetSlam();
        player.velocity = new Vector3(20f, 0f, 0f);
        Scenes.RunUntil(() => Tutorial.state == 5 && Time.timeScale == 0f);
        Status(scene, "block section");
        player.StartSlam();
        Host.Frame(0.05f);
        Status(scene, "slam");
        Host.Frame(0.5f);
        Tutorial.Failed();
        Tutorial.ResetFromDeath();
        Host.Frame(0.05f);
        Status(scene, "fell and respawned");
        // Only y is reset and x is kept; speed and the slam flag are then set again before waiting
        // for state 7.
        player.transform.position = new Vector3(player.transform.position.x, 0f, 0f);
        player.velocity = new Vector3(20f, 0f, 0f);
        player.StartSlam();
        Scenes.RunUntil(() => Tutorial.state == 7);
        Status(scene, "past the blocks");
        // The lambda captures step, which every iteration shares. RunUntil runs it synchronously
        // inside the iteration, so it compares against 1 and then 2.
        for (int step = 1; step < 3; step++) {
            Scenes.RunUntil(() => Quest.CurrentProgress == step);
            Status(scene, "quest step");
        }
        Scenes.RunUntil(() => Tutorial.state == 10);
        Status(scene, "quest done, TutorialState " + Tutorial.TutorialState + ", tutorial quest shown " + scene.ui.tutorialQuest.activeSelf + ", lastRewardDist " + LevelGenerator.lastRewardDist);
        // The trigger calls, the 4-unit lift and the slamDir values stand in for real jump and
        // swipe input, each followed by one frame.
        Tutorial.OnTrigger(11);
        player.transform.position += new Vector3(0f, 4f, 0f);
        Host.Frame(0.05f);
        Status(scene, "jump");
        player.slamDir = new Vector3(1f, 1f, 0f);
        Host.Frame(0.05f);
        Status(scene, "swipe");
        player.slamDir = Vector3.zero;
        Tutorial.OnTrigger(14);
        Host.Frame(0.05f);
        Status(scene, "jump again");
        player.slamDir = new Vector3(1f, -1f, 0f);
        Scenes.RunUntil(() => !scene.tutorial.enabled);
        Status(scene, "swipe then tap");
        Console.WriteLine("score " + scene.ui.scoreText.text + ", tutorial enabled " + scene.tutorial.enabled);
    }

    static void EditPrefabs(Scenes.PrefabScene scene) {
        Console.WriteLine("== Guid");
        // The twin is built like Kid, under Castle with asset "kid-asset", but gets its own
        // CreateGuid call.
        var twin = Scenes.Child("Kid (2)", scene.outer.transform, true, typeof(Prefab), typeof(NestedPrefab), typeof(Guid));
        twin.GetComponent<Prefab>().OverrideAsset("kid-asset");
        twin.GetComponent<Prefab>().CreateGuid();
        var twinLabel = Scenes.Child("Label", twin.transform, true, typeof(Guid)).GetComponent<Guid>();
        // == and Guid.AreEqual, scoped by the Castle transform, are printed before and after the
        // twin's Prefab copies the nested one.
        twinLabel.CopyFrom(scene.label);
        Console.WriteLine("label id " + scene.label.Value + ", copy " + twinLabel.Value);
        Console.WriteLine("under different prefab guids: == " + (scene.label == twinLabel) + ", AreEqual " + Guid.AreEqual(scene.label, twinLabel, scene.outer.transform));
        twin.GetComponent<Prefab>().CopyFrom(scene.nested);
        Console.WriteLine("under equal prefab guids: == " + (scene.label == twinLabel) + ", AreEqual " + Guid.AreEqual(scene.label, twinLabel, scene.outer.transform));
        twinLabel.OverrideGuid("label-2");
        Console.WriteLine("overridden: " + twinLabel.Value + ", == " + (scene.label == twinLabel));
        // The count shows whether the label keeps a second Guid added next to its first.
        scene.label.gameObject.AddComponent<Guid>();
        Console.WriteLine("Guids on the label after adding a second: " + scene.label.GetComponents<Guid>().Length);

        Console.WriteLine("== NestedPrefab");
        // Asset comes through the Prefab.GetAssetForPrefab hook installed by BuildPrefabs.
        Console.WriteLine("asset " + scene.nestedPrefab.Asset.name + ", asset guid " + scene.nestedPrefab.AssetGuid + ", references of " + scene.nestedPrefab.ReferenceCollection.Prefab.name);

        Console.WriteLine("== PrefabOverrides");
        var overrides = scene.nested.gameObject.AddComponent<PrefabOverrides>();
        // An object path is an array of Guid values; this one names only the label.
        var path = new[] { scene.label.Value };
        overrides.AddPrefabOverride(path, "Text", "m_Text");
        overrides.AddPrefabOverride(path, "GameObject", "m_IsActive");
        Console.WriteLine("objects: " + string.Join(" | ", overrides.GetObjects().Select(p => string.Join("/", p))));
        Console.WriteLine("components: " + string.Join(", ", overrides.GetComponents(path)));
        Console.WriteLine("summary:\n" + overrides.GetObjectOverrides(path));
        Console.WriteLine("serialized: " + overrides.GetSerializedPrefabOverride(path, "GameObject", "m_IsActive"));
        Console.WriteLine("object at path: " + PrefabOverrides.GetObjectAtPath(overrides, path).name);
        overrides.ForEachProperty((target, o, serializedPath) => Console.WriteLine("property " + o.Path + " on " + target + " at " + serializedPath));
        // After both removals, Count shows whether the label's entry survives with no overrides
        // left.
        overrides.RemovePrefabOverride(path, "Text", "m_Text");
        overrides.RemovePrefabOverride(path, "GameObject", "m_IsActive");
        Console.WriteLine("after removing both: " + overrides.Count + " objects");
        scene.outer.gameObject.AddComponent<PrefabOverrides>();
        Console.WriteLine("PrefabOverrides on the outer prefab kept: " + (scene.outer.GetComponent<PrefabOverrides>() != null));

        Console.WriteLine("== CoroutineContainer and Console");
        var container = CoroutineContainer.GetContainer();
        Console.WriteLine("container " + container.name + ", hidden " + container.gameObject.hideFlags + ", reused " + (CoroutineContainer.GetContainer() == container));
        // Fully qualified because using System brings System.Console into scope.
        BrisaFen.Console.LogWarning("Prefab \"Castle\" has unapplied overrides");
    }
}
