// Stand-in for UnityEngine.EventSystems.ExecuteEvents and the handler interfaces: Execute calls the handler on each active, enabled component of the target that implements it.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Unity also defines handlers for drag, drop, scroll, move, cancel, update-selected and more;
    /// only the six below exist here.
    /// </summary>
    public interface IEventSystemHandler
    {
    }

    public interface IPointerEnterHandler : IEventSystemHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerExitHandler : IEventSystemHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface ISubmitHandler : IEventSystemHandler
    {
        void OnSubmit(BaseEventData eventData);
    }

    public interface ISelectHandler : IEventSystemHandler
    {
        void OnSelect(BaseEventData eventData);
    }

    public interface IDeselectHandler : IEventSystemHandler
    {
        void OnDeselect(BaseEventData eventData);
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        private static T ValidateEventData<T>(BaseEventData data) where T : class
        {
            if ((data as T) == null)
            {
                throw new ArgumentException(String.Format("Invalid type: {0} passed to event expecting {1}", data.GetType(), typeof(T)));
            }
            return data as T;
        }

        public static EventFunction<IPointerEnterHandler> pointerEnterHandler { get; } =
            (handler, eventData) => handler.OnPointerEnter(ValidateEventData<PointerEventData>(eventData));

        public static EventFunction<IPointerExitHandler> pointerExitHandler { get; } =
            (handler, eventData) => handler.OnPointerExit(ValidateEventData<PointerEventData>(eventData));

        public static EventFunction<IPointerClickHandler> pointerClickHandler { get; } =
            (handler, eventData) => handler.OnPointerClick(ValidateEventData<PointerEventData>(eventData));

        public static EventFunction<ISubmitHandler> submitHandler { get; } =
            (handler, eventData) => handler.OnSubmit(eventData);

        public static EventFunction<ISelectHandler> selectHandler { get; } =
            (handler, eventData) => handler.OnSelect(eventData);

        public static EventFunction<IDeselectHandler> deselectHandler { get; } =
            (handler, eventData) => handler.OnDeselect(eventData);

        // Unity's rule: components of the target implementing T, Behaviours only when active and
        // enabled; a handler's exception is logged and the rest still run. True if any handled it.
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            if (target == null)
            {
                return false;
            }
            List<T> handlers = new List<T>();
            foreach (Component component in target.GetComponents<Component>())
            {
                if (!(component is T))
                {
                    continue;
                }
                Behaviour behaviour = component as Behaviour;
                // Unity skips the whole target when its GameObject is inactive, before looking at
                // components; here a component that is not a Behaviour still handles the event on
                // an inactive object.
                if (behaviour != null && !behaviour.isActiveAndEnabled)
                {
                    continue;
                }
                handlers.Add((T)(object)component);
            }
            foreach (T handler in handlers)
            {
                try
                {
                    functor(handler, eventData);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            return handlers.Count > 0;
        }
    }
}
