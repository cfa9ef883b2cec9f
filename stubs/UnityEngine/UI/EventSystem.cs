// Stand-in for UnityEngine.EventSystems: EventSystem keeps the selected object and sends select/deselect to its handlers.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }
    public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public abstract class UIBehaviour : MonoBehaviour { }

    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> systems = new List<EventSystem>();
        public static EventSystem current
        {
            get => systems.Count > 0 ? systems[0] : null;
            set { if (systems.Remove(value)) systems.Insert(0, value); }
        }

        [SerializeField] GameObject m_FirstSelected;
        [SerializeField] bool m_sendNavigationEvents = true;
        GameObject selected;

        /// <summary>
        /// This flag is only stored, since no input module runs, so nothing sends move or submit
        /// events as Unity's modules do.
        /// </summary>
        public bool sendNavigationEvents { get => m_sendNavigationEvents; set => m_sendNavigationEvents = value; }
        public GameObject currentSelectedGameObject => selected;
        public bool alreadySelecting { get; private set; }

        /// <summary>
        /// Enabling puts this system first and makes it current; Unity appends on enable, so the
        /// system enabled earlier stays current there.
        /// </summary>
        protected virtual void OnEnable() { systems.Remove(this); systems.Insert(0, this); }
        protected virtual void OnDisable() => systems.Remove(this);
        protected virtual void Start() { if (selected == null && m_FirstSelected != null) SetSelectedGameObject(m_FirstSelected); }

        public void SetSelectedGameObject(GameObject selected) => SetSelectedGameObject(selected, null);

        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (alreadySelecting) { Debug.LogError("Attempting to select " + selected + " while already selecting an object."); return; }
            if (selected == this.selected) return;
            alreadySelecting = true;
            pointer = pointer ?? new BaseEventData(this);
            try
            {
                Send<IDeselectHandler>(this.selected, h => h.OnDeselect(pointer));
                this.selected = selected;
                Send<ISelectHandler>(selected, h => h.OnSelect(pointer));
            }
            finally { alreadySelecting = false; }
        }

        internal static void Send<T>(GameObject target, Action<T> call) where T : class, IEventSystemHandler
        {
            if (target == null) return;
            foreach (var h in target.GetComponents<T>())
            {
                if (h is Behaviour b && !b.isActiveAndEnabled) continue;
                try { call(h); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }
}
