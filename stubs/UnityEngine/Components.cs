// A plain stand-in for the Unity engine: the built-in components. Nothing is drawn and no physics runs;
// animator triggers and audio plays are recorded.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    // Orthographic, looking along +z; its rotation is not used.
    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5;
        public static Camera main =>
            EngineLoop.objects.Where(g => g.tag == "MainCamera" && g.activeInHierarchy).Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c is not null && c.enabled);
        float unitsPerPixel => orthographicSize * 2 / Screen.height;

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x - Screen.width / 2f) * unitsPerPixel, c.y + (p.y - Screen.height / 2f) * unitsPerPixel, c.z + p.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3((p.x - c.x) / unitsPerPixel + Screen.width / 2f, (p.y - c.y) / unitsPerPixel + Screen.height / 2f, p.z - c.z);
        }
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public Material material { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public int sortingOrder { get; set; }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
    }

    // A TextMesh brings its renderer with it, as in Unity.
    public class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Color color { get; set; }
        internal override void Added()
        {
            if (GetComponent<Renderer>() is null) gameObject.AddComponent<Renderer>();
        }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }

    // Only its rectangle across x and y counts: rays and the mouse go along z.
    public class BoxCollider : Collider
    {
        public Vector3 size { get; set; } = Vector3.one;
        public Vector3 center { get; set; }
        internal bool Holds(Vector2 p) => Physics2D.Holds(transform, center, size, p);
    }

    public class Collider2D : Behaviour { }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new Vector2(1, 1);
        public Vector2 offset { get; set; }
        internal bool Holds(Vector2 p) => Physics2D.Holds(transform, offset, size, p);
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }
        // A force over one physics step, on a body of mass 1.
        public void AddForce(Vector2 force) => velocity += force * 0.02f;
    }

    public class Animator : Behaviour
    {
        public readonly List<string> triggers = new List<string>();
        public void SetTrigger(string name) => triggers.Add(name);
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public void Play() => EngineLoop.Played.Add(clip);
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1) => EngineLoop.Played.Add(clip);
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
    }

    // A ray is tested at its origin: every caller casts along z from a point on the screen.
    public static class Physics2D
    {
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) => RaycastAll(origin, direction).FirstOrDefault();
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction) =>
            EngineLoop.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<BoxCollider2D>())
                .Where(b => b.enabled && b.Holds(origin)).Select(b => new RaycastHit2D { collider = b }).ToArray();

        internal static Vector3 Centre(Transform t, Vector3 offset) => t.position + Vector3.Scale(offset, t.lossyScale);
        internal static bool Holds(Transform t, Vector3 offset, Vector3 size, Vector2 p)
        {
            Vector3 c = Centre(t, offset), s = t.lossyScale;
            return Mathf.Abs(p.x - c.x) <= Mathf.Abs(size.x * s.x) / 2 && Mathf.Abs(p.y - c.y) <= Mathf.Abs(size.y * s.y) / 2;
        }
    }
}
