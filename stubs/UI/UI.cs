// Plain stand-in for Unity UI (uGUI) and the EventSystem, which can't be had here.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class RectTransform : Component
    {
        public Vector2 sizeDelta;
        public Rect rect => new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y);
    }

    public class Canvas : Behaviour
    {
        public Camera worldCamera;
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
    }

    public class Text : Graphic { public string text = ""; }

    public class Image : Graphic { public Sprite sprite; }

    public class Selectable : MonoBehaviour { }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        [SerializeField] bool m_IsOn = true;
        public bool isOn
        {
            get => m_IsOn;
            set { if (m_IsOn == value) return; m_IsOn = value; onValueChanged.Invoke(value); }
        }
    }

    public class ScrollRect : MonoBehaviour
    {
        public class ScrollRectEvent : UnityEvent<Vector2> { }
        public ScrollRectEvent onValueChanged = new ScrollRectEvent();
        [SerializeField] float m_Horizontal, m_Vertical;
        public float horizontalNormalizedPosition
        {
            get => m_Horizontal;
            // Every set fires onValueChanged at once, even when the value is unchanged; Unity's
            // ScrollRect raises it from its LateUpdate, and only when the content has moved.
            set { m_Horizontal = value; onValueChanged.Invoke(new Vector2(m_Horizontal, m_Vertical)); }
        }
    }

    public class Scrollbar : Selectable { public float value; }

    public class CanvasScaler : MonoBehaviour { public float matchWidthOrHeight; }

    public class GraphicRaycaster : MonoBehaviour
    {
        public void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            int first = resultAppendList.Count;
            Collect(transform, eventData.position, resultAppendList, first);
        }

        // Later siblings draw on top, so each hit goes in front: the topmost graphic comes first.
        static void Collect(Transform t, Vector2 point, List<RaycastResult> results, int first)
        {
            if (!t.gameObject.activeInHierarchy) return;
            var g = t.GetComponent<Graphic>();
            var r = t.GetComponent<RectTransform>();
            if (g != null && g.enabled && g.raycastTarget && r != null)
            {
                Vector3 c = t.position;
                // The point is compared with the graphic's world position, ignoring scale,
                // rotation, pivot and the canvas camera; Unity tests the screen point against the
                // rect's screen-space corners.
                if (System.Math.Abs(point.x - c.x) <= r.sizeDelta.x / 2 && System.Math.Abs(point.y - c.y) <= r.sizeDelta.y / 2)
                    results.Insert(first, new RaycastResult { gameObject = t.gameObject });
            }
            for (int i = 0; i < t.childCount; i++) Collect(t.GetChild(i), point, results, first);
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        static EventSystem s_Current;
        public static EventSystem current { get => s_Current != null ? s_Current : null; set => s_Current = value; }
        void Awake() => s_Current = this;
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position { get; set; }
        public Vector2 pressPosition { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
    }
}
