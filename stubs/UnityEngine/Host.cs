// The host's part of the Unity stand-in, which Unity itself has no API for: it runs frames, feeds
// key presses and clears the scene for a fresh start.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Advertisements;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public static class Host
    {
        internal class Call
        {
            public MonoBehaviour target;
            public string method;
            public float due;
        }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Call> invokes = new List<Call>();
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> _pressed = new HashSet<KeyCode>();

        /// <summary>
        /// What the ad service reports after Show.
        /// </summary>
        public static ShowResult adResult = ShowResult.Finished;

        /// <summary>
        /// Advances time, runs due Invokes, then Start once and Update on each enabled behaviour of
        /// each active object.
        /// </summary>
        public static void Frame(float seconds) {
            Time.Advance(seconds);
            keysDown.Clear();
            keysDown.UnionWith(_pressed);
            _pressed.Clear();
            foreach (var call in invokes.Where(c => c.due <= Time.time).ToArray()) {
                invokes.Remove(call);
                if (call.target) {
                    call.target.Send(call.method);
                }
            }
            foreach (var gameObject in objects.ToArray()) {
                foreach (var behaviour in gameObject.components.OfType<MonoBehaviour>().ToArray()) {
                    if (behaviour && behaviour.enabled && gameObject.activeInHierarchy) {
                        if (!behaviour.started) {
                            behaviour.started = true;
                            behaviour.Send("Start");
                        }
                        if (behaviour && behaviour.enabled) {
                            behaviour.Send("Update");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs frames of the given length until that much unscaled time has passed.
        /// </summary>
        public static void Run(float seconds, float frame = 0.05f) {
            for (float t = 0f; t < seconds - 0.0001f; t += frame) {
                Frame(frame);
            }
        }

        /// <summary>
        /// The key reads as pressed down during the next frame only.
        /// </summary>
        public static void PressKey(KeyCode key) {
            _pressed.Add(key);
        }

        /// <summary>
        /// Destroys every object and puts time, input, the ad service and the listener volume back
        /// to how they start, in play mode or in edit mode.
        /// </summary>
        public static void Reset(bool playing) {
            foreach (var gameObject in objects.ToArray()) {
                Object.DestroyImmediate(gameObject);
            }
            invokes.Clear();
            keysDown.Clear();
            _pressed.Clear();
            Time.Reset();
            Application.isPlaying = playing;
            Advertisement.isInitialized = false;
            adResult = ShowResult.Finished;
            AudioListener.volume = 1f;
            EventSystem.current = null;
        }
    }
}
