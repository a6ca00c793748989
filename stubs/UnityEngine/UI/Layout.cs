// Stand-in for the Unity engine (UnityEngine.UI): ScrollRect and LayoutElement. No layout pass runs; values are kept.
namespace UnityEngine.UI
{
    public class ScrollRect : UnityEngine.EventSystems.UIBehaviour
    {
        [SerializeField]
        RectTransform m_Content;

        public RectTransform content
        {
            get { return m_Content; }
            set { m_Content = value; }
        }

        public Vector2 velocity { get; set; }

        public void StopMovement()
        {
            velocity = Vector2.zero;
        }
    }

    public class LayoutElement : UnityEngine.EventSystems.UIBehaviour
    {
        public float minWidth { get; set; } = -1f;
        public float minHeight { get; set; } = -1f;
        public float preferredWidth { get; set; } = -1f;
        public float preferredHeight { get; set; } = -1f;
    }
}
