// Stand-in for UnityEngine's 2D physics queries: Physics2D.Raycast/RaycastAll as point tests
// over the live, enabled BoxCollider2D components (an axis-aligned box of size x localScale,
// centred at transform.position + offset).
using System.Linq;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public Vector2 offset;
        internal virtual bool OverlapPoint(Vector2 point) => false;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        internal override bool OverlapPoint(Vector2 point)
        {
            Vector3 s = transform.localScale, p = transform.position;
            float cx = p.x + offset.x * s.x, cy = p.y + offset.y * s.y;
            return System.Math.Abs(point.x - cx) <= System.Math.Abs(size.x * s.x) / 2f
                && System.Math.Abs(point.y - cy) <= System.Math.Abs(size.y * s.y) / 2f;
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
    }

    public static class Physics2D
    {
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) => RaycastAll(origin, direction).FirstOrDefault();

        /// <summary>
        /// Direction is ignored here: hits are enabled colliders containing origin, in object
        /// order; Unity casts along direction and sorts hits by distance.
        /// </summary>
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction) =>
            GameObject.live.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<Collider2D>()
                .Where(c => c.enabled && c.OverlapPoint(origin)).Select(c => new RaycastHit2D { collider = c }).ToArray();
    }
}
