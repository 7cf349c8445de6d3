// Stand-in for the engine's UnityEngine.EventSystems: the UI base behaviour, the event system that
// keeps the selected object, and the event data handed to pointer handlers. No input module runs:
// the host calls the handlers (Button.OnPointerClick, EventTrigger.OnPointerDown, ...) itself.
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    public class EventSystem : UIBehaviour
    {
        static EventSystem s_Current;
        GameObject m_CurrentSelected;

        public static EventSystem current { get { return s_Current; } set { s_Current = value; } }
        public GameObject currentSelectedGameObject { get { return m_CurrentSelected; } }
        public bool alreadySelecting { get; private set; }

        void OnEnable() { s_Current = this; }

        void OnDisable()
        {
            if (s_Current == this)
                s_Current = null;
        }

        public void SetSelectedGameObject(GameObject selected) { SetSelectedGameObject(selected, new BaseEventData(this)); }

        // The old selection gets OnDeselect, then the new one OnSelect; a selection asked for while
        // one is under way is refused, as the engine does.
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (alreadySelecting)
            {
                Debug.LogError("Attempting to select " + selected + " while already selecting an object.");
                return;
            }
            alreadySelecting = true;
            if (selected != m_CurrentSelected)
            {
                if (m_CurrentSelected != null && m_CurrentSelected.GetComponent<UnityEngine.UI.Selectable>() != null)
                    m_CurrentSelected.GetComponent<UnityEngine.UI.Selectable>().OnDeselect(pointer);
                m_CurrentSelected = selected;
                if (selected != null && selected.GetComponent<UnityEngine.UI.Selectable>() != null)
                    selected.GetComponent<UnityEngine.UI.Selectable>().OnSelect(pointer);
            }
            alreadySelecting = false;
        }
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { this.eventSystem = eventSystem; }

        public EventSystem eventSystem { get; private set; }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public Vector2 delta { get; set; }
    }
}
