// Stand-in for the game engine's built-in components: drawing, camera, screen rectangles, 2D colliders and bodies, animator.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>A blank placeholder image with a size in world units.</summary>
    public class Sprite : Object
    {
        public Vector2 size;
        public Sprite(string name, float width, float height) { this.name = name; size = new Vector2(width, height); }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX;
        public int sortingOrder;
        public Bounds bounds => SizedBounds(transform, sprite ? sprite.size : Vector2.zero);

        internal static Bounds SizedBounds(Transform t, Vector2 size)
        {
            Vector3 s = t.lossyScale;
            return new Bounds(t.position, new Vector3(size.x * Mathf.Abs(s.x), size.y * Mathf.Abs(s.y), 0));
        }
    }

    public class LineRenderer : Renderer
    {
        Vector3[] points = new Vector3[0];
        public int positionCount { get => points.Length; set => System.Array.Resize(ref points, value); }
        public void SetPositions(Vector3[] positions) => System.Array.Copy(positions, points, points.Length);
        public Vector3 GetPosition(int index) => points[index];
    }

    public class ParticleSystem : Component
    {
        public float duration = 1;
        float playedAt = float.NegativeInfinity;
        public void Play() => playedAt = Time.time;
        /// <summary>
        /// In this stub, a system plays for exactly duration seconds after Play. Unity's particle
        /// systems loop by default and stay playing until stopped.
        /// </summary>
        public bool isPlaying => Time.time < playedAt + duration;
    }

    public static class Screen
    {
        public static int width = 540, height = 960;
    }

    public class Camera : Behaviour
    {
        static Camera current;
        public float orthographicSize = 5;
        public float aspect => (float)Screen.width / Screen.height;

        public static Camera main
        {
            get
            {
                if (!current || !current.isActiveAndEnabled)
                    current = Engine.objects.Where(g => g.activeInHierarchy && g.CompareTag("MainCamera"))
                        .Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c && c.enabled);
                return current;
            }
        }

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x / Screen.width * 2 - 1) * orthographicSize * aspect,
                c.y + (p.y / Screen.height * 2 - 1) * orthographicSize, p.z);
        }
    }

    /// <summary>A rectangle on the screen, in pixels from the bottom left.</summary>
    public class RectTransform : Component
    {
        /// <summary>
        /// Here rect is settable and in screen pixels. Unity's RectTransform.rect is read-only and
        /// in the transform's local space.
        /// </summary>
        public Rect rect;
    }

    public static class RectTransformUtility
    {
        public static bool RectangleContainsScreenPoint(RectTransform rt, Vector2 screenPoint) => rt.rect.Contains(screenPoint);
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        public abstract Bounds bounds { get; }
    }

    public class BoxCollider2D : Collider2D
    {
        /// <summary>A zero size takes the sprite's.</summary>
        public Vector2 size;
        public override Bounds bounds
        {
            get
            {
                var sp = GetComponent<SpriteRenderer>();
                return SpriteRenderer.SizedBounds(transform, size == Vector2.zero && sp != null && sp.sprite ? sp.sprite.size : size);
            }
        }
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float gravityScale = 1;
        public bool simulated = true;
        public Vector2 position { get => transform.position; set => transform.position = new Vector3(value.x, value.y, transform.position.z); }
    }

    /// <summary>
    /// Plays the clip of the last trigger set. Clips are assets: the host registers, per trigger, the times at which the
    /// clip calls a method on the object's behaviours. Time counts only while the animator is enabled.
    /// </summary>
    public class Animator : Behaviour
    {
        readonly Dictionary<string, List<(float time, string method)>> clips = new Dictionary<string, List<(float, string)>>();
        List<(float time, string method)> playing;
        float clipTime;
        int fired;

        public void AddEvent(string trigger, float time, string method)
        {
            if (!clips.TryGetValue(trigger, out var events)) clips[trigger] = events = new List<(float, string)>();
            events.Add((time, method));
            events.Sort((a, b) => a.time.CompareTo(b.time));
        }

        public void SetTrigger(string trigger)
        {
            // This stub logs every trigger; Unity's SetTrigger logs nothing.
            Debug.Log(name + " plays " + trigger);
            clips.TryGetValue(trigger, out playing);
            clipTime = 0;
            fired = 0;
        }

        void Update()
        {
            if (playing == null) return;
            clipTime += Time.deltaTime;
            while (playing != null && fired < playing.Count && playing[fired].time <= clipTime)
                Engine.SendToObject(gameObject, playing[fired++].method);
        }
    }
}
