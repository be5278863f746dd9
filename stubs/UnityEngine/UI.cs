// Stand-in for UnityEngine.Events, UnityEngine.EventSystems and UnityEngine.UI (uGUI), with Canvas.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    // A listener saved with the scene: a target object and a method name, pointed at the copy when the object is instantiated.
    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;
        public object[] arguments;

        internal void Invoke(object eventArgument)
        {
            if (!target) return;
            var methods = target.GetType().GetMethods(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic)
                .Where(m => m.Name == methodName).ToList();
            // Saved arguments first; with none, the event's argument when the method takes one.
            var args = arguments.Length == 0 && eventArgument != null && methods.Any(m => m.GetParameters().Length == 1) ? new[] { eventArgument } : arguments;
            var method = methods.FirstOrDefault(m => m.GetParameters().Length == args.Length);
            if (method == null) { Debug.LogError("Missing method " + target.GetType().Name + "." + methodName); return; }
            method.Invoke(target, args);
        }
    }

    [Serializable]
    public class UnityEventBase
    {
        readonly List<PersistentCall> persistentCalls = new List<PersistentCall>();

        /// <summary>As a scene saves it: on Invoke, target.methodName(arguments), or (event argument) when none are given.</summary>
        public void AddPersistentListener(Object target, string methodName, params object[] arguments) =>
            persistentCalls.Add(new PersistentCall { target = target, methodName = methodName, arguments = arguments });

        protected void InvokePersistent(object eventArgument) { foreach (var call in persistentCalls.ToList()) call.Invoke(eventArgument); }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void Invoke() { InvokePersistent(null); foreach (var l in listeners.ToList()) l(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => listeners.Add(call);
        public void Invoke(T0 arg0) { InvokePersistent(arg0); foreach (var l in listeners.ToList()) l(arg0); }
    }
}

namespace UnityEngine
{
    public class Canvas : Behaviour { }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour { }

    public class EventSystem : UIBehaviour
    {
        public static EventSystem current => FindObjectOfType<EventSystem>();
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position, pressPosition, delta;
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
    }

    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public enum EventTriggerType { PointerEnter = 0, PointerExit = 1, PointerDown = 2, PointerUp = 3, PointerClick = 4 }

    /// <summary>
    /// PointerUp entries never fire here, because this EventTrigger handles no pointer-up event,
    /// while Unity's EventTrigger calls them on release.
    /// </summary>
    public class EventTrigger : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler
    {
        [Serializable]
        public class TriggerEvent : Events.UnityEvent<BaseEventData> { }

        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }

        public List<Entry> triggers = new List<Entry>();

        void Execute(EventTriggerType id, BaseEventData data)
        {
            foreach (var e in triggers.Where(t => t.eventID == id).ToList()) e.callback.Invoke(data);
        }

        public void OnPointerClick(PointerEventData eventData) => Execute(EventTriggerType.PointerClick, eventData);
        public void OnPointerEnter(PointerEventData eventData) => Execute(EventTriggerType.PointerEnter, eventData);
        public void OnPointerExit(PointerEventData eventData) => Execute(EventTriggerType.PointerExit, eventData);
        public void OnPointerDown(PointerEventData eventData) => Execute(EventTriggerType.PointerDown, eventData);
    }
}

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
        public RectTransform rectTransform => transform as RectTransform;
    }

    public class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public Sprite sprite;
        public float pixelsPerUnitMultiplier = 1;
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture;
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : Events.UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
        public void OnPointerClick(PointerEventData eventData) { if (interactable && isActiveAndEnabled) onClick.Invoke(); }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        public bool isOn;
        /// <summary>
        /// This only flips isOn here, with no onValueChanged event, toggle group or
        /// active-and-enabled check, all of which Unity's Toggle has.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData) { if (interactable) isOn = !isOn; }
    }

    public class GraphicRaycaster : UIBehaviour
    {
        // The active graphics under this canvas whose rect holds the point, topmost (last drawn) first.
        public void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            foreach (var g in GetComponentsInChildren<Graphic>().Reverse())
                if (g.raycastTarget && g.isActiveAndEnabled && g.transform is RectTransform rt && rt.Contains(eventData.position))
                    resultAppendList.Add(new RaycastResult { gameObject = g.gameObject });
        }
    }

    /// <summary>
    /// This Mask clips nothing, and GraphicRaycaster takes no account of it, whereas Unity's Mask
    /// hides children outside its area and stops hits there.
    /// </summary>
    public class Mask : UIBehaviour
    {
    }

    public class Shadow : UIBehaviour
    {
        public Color effectColor = new Color(0, 0, 0, 0.5f);
    }

    public class Outline : Shadow { }

    public class LayoutGroup : UIBehaviour { }
    /// <summary>
    /// This layout group arranges no children, unlike Unity's, which places them one below another.
    /// </summary>
    public class VerticalLayoutGroup : LayoutGroup { }

    /// <summary>
    /// This ScrollRect does no scrolling and keeps no content or viewport.
    /// </summary>
    public class ScrollRect : UIBehaviour { }
}
