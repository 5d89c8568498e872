// Stand-in for UnityEngine.EventSystems: the current EventSystem, pointer data, and a raycast
// that finds the UI graphics under a screen position, and the 2D colliders under it when the main
// camera holds a Physics2DRaycaster.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour { }
    public abstract class AbstractEventData { }
    public class BaseEventData : AbstractEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position;
        public List<GameObject> hovered = new List<GameObject>();
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }

    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { }
    public interface IPointerUpHandler : IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { }
    public interface IBeginDragHandler : IEventSystemHandler { }
    public interface IDragHandler : IEventSystemHandler { }
    public interface IEndDragHandler : IEventSystemHandler { }

    /// <summary>On a camera, lets the event system's raycasts see the 2D colliders.</summary>
    public class Physics2DRaycaster : UIBehaviour { }

    public class EventSystem : UIBehaviour
    {
        static EventSystem _current;
        public static EventSystem current
        {
            get => _current ? _current : (_current = FindObjectOfType<EventSystem>());
            set => _current = value;
        }
        public GameObject currentSelectedGameObject { get; private set; }

        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer) => currentSelectedGameObject = selected;

        /// <summary>UI graphics that take raycasts and contain the position (screen space), then, if the
        /// main camera has a Physics2DRaycaster, the 2D colliders under it, nearest first.</summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            Vector2 p = eventData.position;
            foreach (var g in FindObjectsOfType<UI.Graphic>().Where(g => g.raycastTarget && g.isActiveAndEnabled).Reverse())
            {
                var rt = g.rectTransform;
                Vector3 c = rt.position;
                float w = rt.sizeDelta.x * rt.localScale.x / 2, h = rt.sizeDelta.y * rt.localScale.y / 2;
                if (p.x >= c.x - w && p.x <= c.x + w && p.y >= c.y - h && p.y <= c.y + h)
                    raycastResults.Add(new RaycastResult { gameObject = g.gameObject });
            }
            if (Camera.main == null || Camera.main.GetComponent<Physics2DRaycaster>() == null) return;
            Vector2 world = Camera.main.ScreenToWorldPoint(new Vector3(p.x, p.y, 0));
            foreach (var hit in Physics2D.RaycastAll(world, Vector2.zero).OrderBy(h => h.collider.transform.position.z))
                raycastResults.Add(new RaycastResult { gameObject = hit.collider.gameObject });
        }
    }
}
