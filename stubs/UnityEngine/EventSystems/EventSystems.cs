// Stand-in for UnityEngine.EventSystems (engine is absent): the current EventSystem with its selection, event data and handler interfaces.
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        // Active and enabled, as Unity's UIBehaviour.IsActive().
        public virtual bool IsActive()
        {
            return isActiveAndEnabled;
        }
    }

    public class EventSystem : UIBehaviour
    {
        private static EventSystem _current;
        private GameObject _selected;

        // The first active EventSystem found, kept while it lives and is active.
        public static EventSystem current
        {
            get
            {
                if (!_current || !_current.IsActive()) _current = FindObjectOfType<EventSystem>();
                return _current;
            }
        }

        public GameObject currentSelectedGameObject
        {
            get { return _selected ? _selected : null; }
        }

        /// <summary>
        /// Only stores the object, whereas Unity's EventSystem also sends deselect and select
        /// events to the old and new objects.
        /// </summary>
        public void SetSelectedGameObject(GameObject selected)
        {
            _selected = selected;
        }
    }

    public abstract class AbstractEventData { }

    public class BaseEventData : AbstractEventData { }

    public class PointerEventData : BaseEventData
    {
        /// <summary>
        /// Get-only here, so it always stays Vector2.zero; in Unity it can be set, and the input
        /// module fills it.
        /// </summary>
        public Vector2 position { get; }
    }

    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IDropHandler : IEventSystemHandler { void OnDrop(PointerEventData eventData); }
}
