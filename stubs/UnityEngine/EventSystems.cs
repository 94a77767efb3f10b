// Stand-in for UnityEngine.EventSystems: an event system whose UI raycast finds only the start's finger's object, event data, the pointer handler interfaces.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour { }

    // No UI hit-testing here: the UI raycast finds only the object the start's finger is on.
    public class EventSystem
    {
        static readonly EventSystem instance = new EventSystem();
        public static EventSystem current { get { return instance; } }
        // Not Unity API: the UI object the start's tap is on while the finger is down, else null.
        public static GameObject PlayerPointer;
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            if (PlayerPointer != null) raycastResults.Add(new RaycastResult { gameObject = PlayerPointer });
        }
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
    }

    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }

    public class EventTrigger : MonoBehaviour { }
}
