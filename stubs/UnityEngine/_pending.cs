namespace UnityEngine {
 public class Sprite : Object {} public class Texture : Object {} 
 public class Camera : Behaviour { public static Camera main; public Vector3 ScreenToWorldPoint(Vector3 v)=>v; }
 public class Collider2D : Behaviour {} public struct RaycastHit2D { public Collider2D collider; }
 public static class Physics2D { public static RaycastHit2D[] RaycastAll(Vector2 a, Vector2 b)=>new RaycastHit2D[0]; }
}
namespace UnityEngine { public class SpriteRenderer : Component { public Color color; } public class CanvasGroup : Component { public float alpha; } public class AudioClip : Object {} }
