// Stand-in for the Unity engine (UnityEngine.EventSystems): the pointer handler interfaces, PointerEventData, UIBehaviour,
// EventTrigger (begin and end drag entries), and EventSystem's static dispatch that the host calls in place of touches
// and raycasts (click, drag and drop).
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IDropHandler : IEventSystemHandler { void OnDrop(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public class BaseEventData { }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public GameObject pointerDrag { get; set; }
    }

    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Start() { }

        protected virtual void OnDestroy() { }

        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public enum EventTriggerType { BeginDrag, EndDrag }

    /// <summary>Runs the scene's entries for the events it receives.</summary>
    public class EventTrigger : MonoBehaviour, IBeginDragHandler, IEndDragHandler
    {
        [Serializable]
        public class TriggerEvent : UnityEvent<BaseEventData> { }

        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID;
            public TriggerEvent callback = new TriggerEvent();
        }

        public List<Entry> triggers = new List<Entry>();

        public void OnBeginDrag(PointerEventData eventData) => Execute(EventTriggerType.BeginDrag, eventData);
        public void OnEndDrag(PointerEventData eventData) => Execute(EventTriggerType.EndDrag, eventData);

        void Execute(EventTriggerType id, BaseEventData eventData)
        {
            foreach (Entry e in triggers)
                if (e.eventID == id) e.callback.Invoke(eventData);
        }
    }

    /// <summary>
    /// Dispatch as Unity's input module does it, for the host: a handler is looked up from the given object up through
    /// its parents (the first object having one gets it, on each of its enabled components that implement it).
    /// </summary>
    public class EventSystem : UIBehaviour
    {
        /// <summary>A tap on go. Returns true when a handler took it (a Button that is not interactable does not).</summary>
        public static bool Click(GameObject go)
        {
            if (go == null || !go.activeInHierarchy) return false;
            GameObject handler = GetEventHandler<IPointerClickHandler>(go);
            if (handler == null) return false;
            var data = new PointerEventData();
            bool taken = false;
            foreach (IPointerClickHandler h in Handlers<IPointerClickHandler>(handler))
            {
                taken |= !(h is UI.Selectable s) || s.IsInteractable();
                h.OnPointerClick(data);
            }
            return taken;
        }

        /// <summary>
        /// Drags source by delta (screen pixels) and drops it on target: begin drag, drag, drop, end drag, sent to the
        /// first object up from source with an IDragHandler (pointerDrag); the drop goes up from target.
        /// </summary>
        public static void Drag(GameObject source, GameObject target, Vector2 delta)
        {
            GameObject dragged = BeginDrag(source, delta, out PointerEventData data);
            if (dragged != null && target != null && target.activeInHierarchy)
            {
                GameObject drop = GetEventHandler<IDropHandler>(target);
                if (drop != null)
                    foreach (IDropHandler h in Handlers<IDropHandler>(drop)) h.OnDrop(data);
            }
            EndDrag(dragged, data);
        }

        /// <summary>Drags go by delta (screen pixels) without a drop: begin drag, drag, end drag.</summary>
        public static void DragBy(GameObject go, Vector2 delta)
        {
            GameObject dragged = BeginDrag(go, delta, out PointerEventData data);
            EndDrag(dragged, data);
        }

        static GameObject BeginDrag(GameObject source, Vector2 delta, out PointerEventData data)
        {
            data = new PointerEventData { delta = delta };
            if (source == null || !source.activeInHierarchy) return null;
            data.position = (Vector2)source.transform.position + delta; // where the pointer is once it has moved
            GameObject dragged = GetEventHandler<IDragHandler>(source);
            if (dragged == null) return null; // as in Unity: nothing to drag, no drag events and no drop
            data.pointerDrag = dragged;
            foreach (IBeginDragHandler h in Handlers<IBeginDragHandler>(dragged)) h.OnBeginDrag(data);
            if (dragged.activeInHierarchy)
                foreach (IDragHandler h in Handlers<IDragHandler>(dragged)) h.OnDrag(data);
            return dragged;
        }

        static void EndDrag(GameObject dragged, PointerEventData data)
        {
            if (dragged == null) return;
            foreach (IEndDragHandler h in Handlers<IEndDragHandler>(dragged)) h.OnEndDrag(data);
        }

        /// <summary>The first object from go up through its parents with an enabled T handler, or null.</summary>
        public static GameObject GetEventHandler<T>(GameObject go) where T : class, IEventSystemHandler
        {
            for (Transform t = go == null ? null : go.transform; t != null; t = t.parent)
                if (Handlers<T>(t.gameObject).Count > 0) return t.gameObject;
            return null;
        }

        static List<T> Handlers<T>(GameObject go) where T : class, IEventSystemHandler
        {
            var list = new List<T>();
            foreach (Component c in go.GetComponents<Component>())
                if (c != null && c is T h && (c is Behaviour b ? b.isActiveAndEnabled : go.activeInHierarchy)) list.Add(h);
            return list;
        }
    }
}
