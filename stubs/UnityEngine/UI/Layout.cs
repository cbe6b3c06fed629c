// Stand-in for the Unity engine: UnityEngine.UI scrolling and layout. Nothing is laid out; the
// components keep what the game sets.
namespace UnityEngine.UI
{
    public class ScrollRect : MonoBehaviour
    {
        /// <summary>1 is the top of the list.</summary>
        public float verticalNormalizedPosition { get; set; } = 1f;
    }

    public class LayoutGroup : MonoBehaviour { }

    public class GridLayoutGroup : LayoutGroup
    {
        public Vector2 cellSize { get; set; } = new Vector2(100, 100);
        public Vector2 spacing { get; set; }
    }
}
