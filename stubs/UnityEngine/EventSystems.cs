// Stand-in for the Unity engine (UnityEngine.EventSystems): the pointer click the host delivers when a tap that names an object is released.
namespace UnityEngine.EventSystems {
    public interface IEventSystemHandler { }

    public interface IPointerClickHandler : IEventSystemHandler {
        void OnPointerClick(PointerEventData eventData);
    }

    public class PointerEventData {
        public Vector2 position { get; set; }
        public Vector2 pressPosition { get; set; }
        public int clickCount { get; set; } = 1;
        public GameObject pointerPress { get; set; }
    }
}
