// Stand-in for UnityEngine.RectTransform: holds the layout values that the scripts read and write.
namespace UnityEngine
{
    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition;
        public Vector2 sizeDelta = new Vector2(100, 100);
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        /// <summary>
        /// Size here comes from sizeDelta alone; Unity adds the parent's size between stretched
        /// anchors.
        /// </summary>
        public Rect rect => new Rect(-sizeDelta.x * pivot.x, -sizeDelta.y * pivot.y, sizeDelta.x, sizeDelta.y);

        internal void CopyRect(RectTransform other)
        {
            anchoredPosition = other.anchoredPosition;
            sizeDelta = other.sizeDelta;
            anchorMin = other.anchorMin;
            anchorMax = other.anchorMax;
            pivot = other.pivot;
        }
    }
}
