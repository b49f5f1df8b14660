/*
 * Builds the three demonstration scenes from plain GameObjects and returns handles to the parts
 * Program drives. Every new GameObject joins Host's scene list at once. Each component added to an
 * active object runs Awake and OnEnable immediately, so fields assigned after AddComponent are
 * first seen in Start, which waits for the first Host.Frame. Objects meant to stay dormant are
 * created inactive, or placed under an inactive parent, and wake when activated. BuildPrefabs also
 * installs a static lookup on Prefab.GetAssetForPrefab that stays set after it returns.
 */
using System;
using System.Collections.Generic;
using BrisaFen.Editor.Prefabs;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Guid = BrisaFen.Editor.Prefabs.Guid;

/// <summary>
/// Builds in code the scene objects that a Unity scene would hold, wired through their public
/// fields. Call Host.Reset first.
/// </summary>
public static class Scenes
{
    public class UiScene
    {
        public AdvText advText;
        public Advert advert;
        public GameObject adButton;
        public EventTrigger backTrigger;
        public ButtonText buttonText;
        public GameObject preview;
    }

    public class TutorialScene
    {
        public Tutorial tutorial;
        public Player player;
        public UIManager ui;
        public RectTransform tapUI;
        public Animator slamBabyUI;
        public GameObject tapTutorial;
    }

    /// <summary>
    /// kidAsset is the object the installed lookup returns for "kid-asset".
    /// </summary>
    public class PrefabScene
    {
        public Prefab outer;
        public Prefab nested;
        public NestedPrefab nestedPrefab;
        public Guid label;
        public GameObject kidAsset;
    }

    /// <summary>
    /// Runs frames until the condition holds, for at most the given unscaled seconds.
    /// </summary>
    public static void RunUntil(Func<bool> condition, float maxSeconds = 30f, float frame = 0.05f) {
        // The condition is tested before every frame, so no frame runs if it already holds. t
        // counts frame lengths rather than Time.time, so a zero time scale still uses up the
        // limit: about 600 frames with the defaults. The method returns the same way whether the
        // condition held or not.
        for (float t = 0f; !condition() && t < maxSeconds; t += frame) {
            Host.Frame(frame);
        }
    }

    public static GameObject Child(string name, Transform parent, bool active = true, params Type[] components) {
        // The constructor adds the components while the object is still active and parentless, so
        // they wake here even when active is false.
        var gameObject = new GameObject(name, components);
        // Assigning parent keeps the world position: the new object sits at the origin, so under a
        // parent at (2, 0, 0) its local position becomes (-2, 0, 0).
        gameObject.transform.parent = parent;
        gameObject.SetActive(active);
        return gameObject;
    }

    public static UiScene BuildUi() {
        var scene = new UiScene();
        new GameObject("EventSystem", typeof(EventSystem));
        new GameObject("GameManager", typeof(GameManager));
        // Passing RectTransform makes it the object's transform instead of an extra component.
        var canvas = new GameObject("Canvas", typeof(RectTransform)).transform;

        // The Text exists before AdvText wakes. The three fields below are set after AdvText's
        // Awake and OnEnable but before its Start.
        scene.advText = Child("Title", canvas, true, typeof(Text)).AddComponent<AdvText>();
        scene.advText.GetComponent<Text>().color = new Color(1f, 0.8f, 0f);
        scene.advText.incrementalPrinting = true;
        scene.advText.fadeAfter = 0.1f;
        scene.advText.fadeSpeed = 4f;

        // Advert is created inactive, so the component added to it does not wake until the object
        // is activated.
        var advert = Child("Advert", canvas, false, typeof(Image));
        scene.advert = advert.AddComponent<Advert>();
        scene.advert.internetRequiredWindow = Child("InternetRequiredWindow", canvas, false);
        scene.adButton = Child("WatchAdButton", canvas, false);
        scene.advert.activationObjects = new List<GameObject> { scene.adButton };

        scene.backTrigger = Child("BackButton", canvas, true, typeof(EventTrigger)).GetComponent<EventTrigger>();
        scene.backTrigger.gameObject.AddComponent<BackButton>();

        var button = Child("PlayButton", canvas);
        scene.buttonText = button.AddComponent<ButtonText>();
        scene.buttonText.subTransform = Child("Label", button.transform).transform;

        // The preview stays inactive while its parts are added, so CharSelectPlayer first wakes at
        // SetActive(true), with Body and Hat already in place. That activation wakes the preview's
        // own components first, then its children, and skips Hat because Hat is inactive itself.
        scene.preview = new GameObject("PreviewCharacter");
        scene.preview.SetActive(false);
        Child("Body", scene.preview.transform, true, typeof(Rigidbody));
        Child("Hat", scene.preview.transform, false, typeof(Rigidbody));
        scene.preview.AddComponent<CharSelectPlayer>();
        scene.preview.SetActive(true);
        return scene;
    }

    public static TutorialScene BuildTutorial() {
        var scene = new TutorialScene();
        new GameObject("EventSystem", typeof(EventSystem));
        new GameObject("GameManager", typeof(GameManager));
        new GameObject("BouncyCastle", typeof(BouncyCastle)).GetComponent<BouncyCastle>().groundHeight = -2.5f;

        // Player.Awake claims mainPlayer only while that field reads null. A player destroyed by
        // Host.Reset compares equal to null, so this player takes the slot ahead of SimpleKid,
        // which is built later.
        scene.player = new GameObject("Player").AddComponent<Player>();
        scene.player.pivotNode = Child("Pivot", scene.player.transform, true, typeof(Animation)).transform;
        scene.player.targetX = -3f;
        // Parented to the player at local (0, 0, -10), the camera moves with it; it is the only
        // camera, so it is the one Camera.main returns.
        Child("Main Camera", scene.player.transform, true, typeof(Camera)).transform.localPosition = new Vector3(0f, 0f, -10f);

        var canvas = new GameObject("Canvas", typeof(RectTransform)).GetComponent<RectTransform>();
        canvas.sizeDelta = new Vector2(1600f, 900f);
        var gameRoot = new GameObject("GameRoot");
        // UIManager's Awake copies the time scale, 1 just after Host.Reset, before any of its
        // references are filled in.
        scene.ui = new GameObject("UIManager").AddComponent<UIManager>();
        scene.ui.canvasRect = canvas;
        scene.ui.gameRoot = gameRoot;
        scene.ui.tutorialQuest = Child("TutorialQuest", canvas, false);
        scene.ui.scoreText = Child("Score", canvas, true, typeof(Text)).GetComponent<Text>();
        scene.ui.scoreText.text = "120";

        // Tutorial wakes on the active GameRoot before the references below are assigned.
        scene.tutorial = gameRoot.AddComponent<Tutorial>();
        scene.tutorial.simpleKid = new GameObject("SimpleKid", typeof(Player));
        scene.tapUI = Child("TapUI", canvas, false, typeof(RectTransform), typeof(CanvasGroup), typeof(Animator)).GetComponent<RectTransform>();
        scene.tutorial.tapUI = scene.tapUI;
        scene.tutorial.tutorialText = Child("TutorialText", canvas, false, typeof(Text)).GetComponent<Text>();
        scene.slamBabyUI = Child("SlamBabyUI", canvas, false, typeof(Animator)).GetComponent<Animator>();
        scene.tutorial.slamBabyUI = scene.slamBabyUI;
        scene.tapTutorial = Child("TapTutorial", canvas);
        scene.tutorial.tapTutorial = scene.tapTutorial;
        return scene;
    }

    /// <summary>
    /// In edit mode: an outer prefab holding a nested prefab instance, which holds a labelled
    /// object. Prefab.GetAssetForPrefab hands out the asset made here.
    /// </summary>
    public static PrefabScene BuildPrefabs() {
        var scene = new PrefabScene();
        var castle = new GameObject("Castle", typeof(Prefab), typeof(Guid));
        scene.outer = castle.GetComponent<Prefab>();
        scene.outer.CreateGuid();
        castle.GetComponent<Guid>().CreateGuid();

        var kid = Child("Kid", castle.transform, true, typeof(Prefab), typeof(NestedPrefab), typeof(Guid));
        scene.nested = kid.GetComponent<Prefab>();
        scene.nested.CreateGuid();
        scene.nested.OverrideAsset("kid-asset");
        scene.nestedPrefab = kid.GetComponent<NestedPrefab>();
        kid.GetComponent<Guid>().CreateGuid();

        scene.label = Child("Label", kid.transform, true, typeof(Guid), typeof(Text)).GetComponent<Guid>();
        scene.label.CreateGuid();

        scene.kidAsset = new GameObject("KidAsset");
        var assets = new Dictionary<string, GameObject> { { "kid-asset", scene.kidAsset } };
        // The lambda keeps the dictionary alive and returns null for any guid other than
        // "kid-asset".
        Prefab.GetAssetForPrefab = guid => assets.TryGetValue(guid, out var asset) ? asset : null;
        return scene;
    }
}
