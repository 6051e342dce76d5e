// Stand-in for Unity's UI: UnityEvent, Image, Text, Button, EventSystem raycasts and the immediate-mode GUI.Button.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void RemoveAllListeners() { listeners.Clear(); }

        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToArray()) call();
        }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class Image : Graphic
    {
        internal bool filled;
        float fill = 1;

        public Sprite sprite;
        public float fillAmount { get { return fill; } set { fill = Mathf.Clamp(value, 0, 1); filled = true; } }
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Button : Behaviour
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();
        public bool interactable = true;
        public Image image { get { return GetComponent<Image>(); } }
    }
}

namespace UnityEngine.EventSystems
{
    public struct RaycastResult
    {
        public GameObject gameObject;
    }

    public class PointerEventData
    {
        public Vector2 position;
        public PointerEventData(EventSystem eventSystem) { }
    }

    public class EventSystem : Behaviour
    {
        /// <summary>The UI object under the host's current tap, if any.</summary>
        internal static GameObject tapTarget;

        public static EventSystem current { get; private set; }

        public EventSystem() { current = this; }

        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            if (tapTarget != null) raycastResults.Add(new RaycastResult { gameObject = tapTarget });
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    /// <summary>BrushController names this namespace in a using; nothing of it is called.</summary>
    internal static class Namespace { }
}

namespace UnityEngine
{
    public static class GUI
    {
        /// <summary>A click that the host released this frame, in GUI coordinates (y down from the top).</summary>
        internal static Vector2? released;

        public static bool Button(Rect position, string text)
        {
            return released.HasValue && position.Contains(released.Value);
        }
    }
}
