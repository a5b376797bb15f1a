// Stand-in for the Unity engine (not Unity's code): UnityEngine.EventSystems: UI behaviour base,
// handler interfaces, event data, the EventSystem (current + selection) and ExecuteEvents.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    // Base of the UI components; life-cycle methods are protected virtual (found by reflection).
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void OnEnable() { }
        protected virtual void OnDisable() { }
        internal bool IsActive() => enabled && gameObject != null && gameObject.activeInHierarchy;
    }

    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }
    public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }

    public abstract class AbstractEventData { }

    public class BaseEventData : AbstractEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }

    // The first enabled event system is current; it holds the selected object and sends OnDeselect / OnSelect.
    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> s_Systems = new();
        GameObject _selected;
        bool _selecting;

        public static EventSystem current
        {
            get
            {
                s_Systems.RemoveAll(s => s == null);
                return s_Systems.Count > 0 ? s_Systems[0] : null;
            }
        }

        public GameObject currentSelectedGameObject => _selected != null ? _selected : null;

        protected override void OnEnable() { if (!s_Systems.Contains(this)) s_Systems.Add(this); }
        protected override void OnDisable() => s_Systems.Remove(this);

        public void SetSelectedGameObject(GameObject selected)
        {
            if (_selecting)
            {
                Debug.LogError("Attempting to select " + (selected != null ? selected.name : "null") + " while already selecting an object.");
                return;
            }
            if (_selected == null) _selected = null; // a destroyed selection counts as none
            if (selected == _selected) return;
            _selecting = true;
            try
            {
                var data = new BaseEventData(this);
                ExecuteEvents.Execute(_selected, data, ExecuteEvents.deselectHandler);
                _selected = selected;
                ExecuteEvents.Execute(_selected, data, ExecuteEvents.selectHandler);
            }
            finally { _selecting = false; }
        }
    }

    // Sends an event to the handlers on one GameObject.
    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static EventFunction<IPointerEnterHandler> pointerEnterHandler { get; } = (h, d) => h.OnPointerEnter(Pointer(d));
        public static EventFunction<IPointerExitHandler> pointerExitHandler { get; } = (h, d) => h.OnPointerExit(Pointer(d));
        public static EventFunction<ISelectHandler> selectHandler { get; } = (h, d) => h.OnSelect(d);
        public static EventFunction<IDeselectHandler> deselectHandler { get; } = (h, d) => h.OnDeselect(d);
        public static EventFunction<ISubmitHandler> submitHandler { get; } = (h, d) => h.OnSubmit(d);

        // Pointer handlers get a PointerEventData even when the caller passed none or a base one.
        static PointerEventData Pointer(BaseEventData d) => d as PointerEventData ?? new PointerEventData(EventSystem.current);

        // Calls functor on every active, enabled component of target implementing T; false if none.
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            var handlers = new List<T>();
            if (target != null && target.activeInHierarchy)
                foreach (var c in target.GetComponents<Component>())
                    if (c is T h && c != null && !(c is Behaviour b && !b.enabled)) handlers.Add(h);
            foreach (var h in handlers)
            {
                try { functor(h, eventData); }
                catch (Exception e) { Debug.LogException(e); }
            }
            return handlers.Count > 0;
        }
    }
}
