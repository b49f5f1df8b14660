// Stand-in for the Unity engine's static services and small components: a plain replacement written
// from what the project's scripts call, not Unity itself. Host's part sets time, input and play mode.
using System;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;

        internal static void Advance(float seconds) {
            unscaledDeltaTime = seconds;
            unscaledTime += seconds;
            deltaTime = seconds * timeScale;
            time += deltaTime;
        }

        internal static void Reset() {
            time = deltaTime = unscaledTime = unscaledDeltaTime = 0f;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
        }
    }

    public enum KeyCode { Escape = 27 }

    public static class Input
    {
        /// <summary>
        /// Has no setter and always reads (0, 0, 0) here, unlike Unity, which reports the pointer's
        /// screen position.
        /// </summary>
        public static Vector3 mousePosition { get; }

        public static bool GetKeyDown(KeyCode key) {
            return Host.keysDown.Contains(key);
        }
    }

    public static class Application
    {
        public static bool isPlaying { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message) {
            System.Console.WriteLine(message);
        }

        public static void LogFormat(string format, params object[] args) {
            System.Console.WriteLine(format, args);
        }

        public static void LogWarning(object message, Object context = null) {
            System.Console.WriteLine("Warning: " + message);
        }

        public static void LogError(object message) {
            System.Console.WriteLine("Error: " + message);
        }
    }

    [Flags]
    public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }

    public sealed class ExecuteInEditMode : Attribute { }
    public sealed class SerializeField : Attribute { }
    public sealed class HideInInspector : Attribute { }

    public static class AudioListener
    {
        public static float volume { get; set; } = 1f;
    }

    public class Rigidbody : Component
    {
        public bool isKinematic { get; set; }
    }

    /// <summary>
    /// Plays nothing; it logs the clip it was asked to play.
    /// </summary>
    public class Animation : Behaviour
    {
        public bool Play(string animation) {
            Debug.Log(name + " plays " + animation);
            return true;
        }
    }

    /// <summary>
    /// Plays nothing; it logs the state it was asked to play.
    /// </summary>
    public class Animator : Behaviour
    {
        public void Play(string stateName) {
            Debug.Log(name + " plays " + stateName);
        }
    }

    public class LineRenderer : Component { }

    public class CanvasGroup : Behaviour
    {
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }

    /// <summary>
    /// Orthographic projection only.
    /// </summary>
    public class Camera : Behaviour
    {
        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 5f;
        public float aspect { get; set; } = 16f / 9f;

        /// <summary>
        /// Returns the first enabled camera on an active object, unlike Unity, which looks for one
        /// tagged MainCamera.
        /// </summary>
        public static Camera main {
            get { return Host.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.GetComponents<Camera>()).FirstOrDefault(c => c.enabled); }
        }

        /// <summary>
        /// Projects orthographically whatever orthographic says and ignores rotation, unlike Unity,
        /// which uses perspective when orthographic is false.
        /// </summary>
        public Vector3 WorldToViewportPoint(Vector3 position) {
            var local = position - transform.position;
            return new Vector3(local.x / (2f * orthographicSize * aspect) + 0.5f, local.y / (2f * orthographicSize) + 0.5f, local.z);
        }
    }
}

namespace UnityEngine.Serialization
{
    public sealed class FormerlySerializedAs : Attribute
    {
        public FormerlySerializedAs(string oldName) { }
    }
}
