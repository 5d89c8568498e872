// Stand-in for UnityEngine's Camera, Canvas, CanvasGroup, Renderer, SpriteRenderer and
// ParticleSystem: components that hold their values; the camera maps points with an
// orthographic projection over the screen.
namespace UnityEngine
{
    /// <summary>
    /// Camera.main here checks no MainCamera tag, while Unity requires that tag.
    /// </summary>
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public Color backgroundColor;
        public RenderTexture targetTexture;

        /// <summary>The first enabled Camera found.</summary>
        public static Camera main => (Camera)FindObjectOfType(typeof(Camera));
        public float aspect => Screen.width / (float)Screen.height;

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x / Screen.width - 0.5f) * 2f * orthographicSize * aspect,
                c.y + (p.y / Screen.height - 0.5f) * 2f * orthographicSize, c.z + p.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 p) => new Vector3(p.x / Screen.width, p.y / Screen.height, p.z);

        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3((p.x - c.x) / (2f * orthographicSize * aspect) + 0.5f,
                (p.y - c.y) / (2f * orthographicSize) + 0.5f, p.z - c.z);
        }
    }

    public class Canvas : Behaviour
    {
        public Camera worldCamera;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
    }

    public class Renderer : Component { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        /// <summary>
        /// Play only sets the flag; nothing emits, and isPlaying never turns false.
        /// </summary>
        public void Play() => isPlaying = true;
    }
}
