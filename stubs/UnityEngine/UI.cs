// Stand-in for the Unity engine's UI, EventSystems and Advertisements parts: a plain replacement
// written from what the project's scripts call, not Unity itself. The ad service shows nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color { get; set; } = Color.white;
    }

    public class Text : Graphic
    {
        public string text { get; set; } = string.Empty;
    }

    public class Image : Graphic { }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; set; }
        public GameObject currentSelectedGameObject { get; private set; }

        public void SetSelectedGameObject(GameObject selected) {
            currentSelectedGameObject = selected;
        }

        void OnEnable() {
            current = this;
        }
    }

    public class BaseEventData
    {
        /// <summary>
        /// The event system argument is dropped here, unlike Unity's BaseEventData, which keeps it.
        /// </summary>
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }

    public enum EventTriggerType { PointerUp = 3 }

    public class EventTrigger : MonoBehaviour
    {
        public class TriggerEvent
        {
            readonly List<Action<BaseEventData>> _listeners = new List<Action<BaseEventData>>();

            public void AddListener(Action<BaseEventData> call) { _listeners.Add(call); }

            public void Invoke(BaseEventData eventData) {
                foreach (var listener in _listeners) {
                    listener(eventData);
                }
            }
        }

        public class Entry
        {
            public EventTriggerType eventID;
            public TriggerEvent callback = new TriggerEvent();
        }

        public List<Entry> triggers = new List<Entry>();

        public virtual void OnPointerUp(PointerEventData eventData) {
            foreach (var entry in triggers) {
                if (entry.eventID == EventTriggerType.PointerUp) {
                    entry.callback.Invoke(eventData);
                }
            }
        }
    }
}

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    /// <summary>
    /// Nothing is ready before Initialize; after it the "rewardedVideo" placement is. Show plays
    /// nothing and reports Host.adResult, Finished unless a test sets it.
    /// </summary>
    public static class Advertisement
    {
        public static bool isInitialized { get; internal set; }

        /// <summary>
        /// Both arguments are ignored and the flag is set at once, unlike Unity Ads, which
        /// initializes asynchronously.
        /// </summary>
        public static void Initialize(string gameId, bool testMode) {
            isInitialized = true;
        }

        public static bool IsReady(string placementId) {
            return isInitialized && placementId == "rewardedVideo";
        }

        public static void Show(string placementId, ShowOptions showOptions) {
            showOptions.resultCallback?.Invoke(Host.adResult);
        }
    }
}
