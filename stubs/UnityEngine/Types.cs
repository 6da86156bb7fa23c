// Stand-in for the Unity engine's value types and components: vectors, rotation about z, colours, sprites, sound,
// camera, animator, 2D bodies and box colliders.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 zero
        {
            get { return new Vector2(0, 0); }
        }

        public static Vector2 up
        {
            get { return new Vector2(0, 1); }
        }

        public static Vector2 operator *(Vector2 v, float d)
        {
            return new Vector2(v.x * d, v.y * d);
        }

        public static implicit operator Vector3(Vector2 v)
        {
            return new Vector3(v.x, v.y, 0);
        }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero
        {
            get { return new Vector3(0, 0, 0); }
        }

        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static Vector3 operator -(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        }
    }

    // A rotation about z only, kept for the view.
    public struct Quaternion
    {
        float angle;

        public static Quaternion identity
        {
            get { return new Quaternion(); }
        }

        public Vector3 eulerAngles
        {
            get { return new Vector3(0, 0, angle); }
        }

        public static Quaternion Euler(float x, float y, float z)
        {
            return new Quaternion { angle = Mathf.Repeat(z, 360) };
        }

        public static Quaternion RotateTowards(Quaternion from, Quaternion to, float maxDegreesDelta)
        {
            float delta = Mathf.Repeat(to.angle - from.angle + 180, 360) - 180;
            return Euler(0, 0, from.angle + Mathf.Clamp(delta, -maxDegreesDelta, maxDegreesDelta));
        }
    }

    public static class Mathf
    {
        public static float Repeat(float t, float length)
        {
            return t - (float)Math.Floor(t / length) * length;
        }

        public static float Clamp(float value, float min, float max)
        {
            return value < min ? min : value > max ? max : value;
        }
    }

    public struct Color
    {
        public float r, g, b, a;

        public static Color white
        {
            get { return new Color { r = 1, g = 1, b = 1, a = 1 }; }
        }

        public static Color grey
        {
            get { return new Color { r = 0.5f, g = 0.5f, b = 0.5f, a = 1 }; }
        }

        public override string ToString()
        {
            // Each part is printed in its shortest invariant form, so grey reads RGBA(0.5, 0.5,
            // 0.5, 1). Unity prints three decimals instead, as in RGBA(0.500, 0.500, 0.500,
            // 1.000).
            return FormattableString.Invariant($"RGBA({r}, {g}, {b}, {a})");
        }
    }

    // Sprites and clips are blank placeholders that carry a name.
    public class Sprite : Object { }

    public class AudioClip : Object { }

    public class SpriteRenderer : Component
    {
        public bool enabled = true;
        public Sprite sprite;
    }

    public static class AudioSource
    {
        /// <summary>
        /// Only the clip's name is written and the position is ignored, unlike Unity, which plays
        /// the clip at that point in the world.
        /// </summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
        {
            Engine.Write("sound", clip.name);
        }
    }

    // Maps screen to world 1:1.
    public class Camera : Component
    {
        public static Camera main
        {
            get { return FindObjectOfType<Camera>(); }
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return position;
        }
    }

    // Plays one clip: once enabled, after the clip's length it sends the clip's end event to its object's behaviours.
    public class Animator : Behaviour
    {
        public float clipLength;
        public string clipEndEvent;
        float played;

        internal override void Step()
        {
            if (!enabled || played >= clipLength) return;
            played += Time.deltaTime;
            if (played >= clipLength)
                foreach (var b in gameObject.components.OfType<MonoBehaviour>()) Engine.Send(b, clipEndEvent);
        }
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public bool isKinematic;
        public float gravityScale = 1;

        internal override void Step()
        {
            if (isKinematic) return;
            // Gravity is added by plain Euler steps with no mass, drag or collision response, all
            // of which Unity's 2D physics applies.
            velocity = new Vector2(velocity.x + Physics2D.gravity.x * gravityScale * Time.deltaTime, velocity.y + Physics2D.gravity.y * gravityScale * Time.deltaTime);
            transform.position = transform.position + velocity * Time.deltaTime;
        }
    }

    public class Collider2D : Behaviour
    {
        internal virtual bool Holds(Vector2 p, Vector2 half)
        {
            return false;
        }
    }

    // A box of the given size centred on its transform.
    public class BoxCollider2D : Collider2D
    {
        public Vector2 size;

        internal override bool Holds(Vector2 p, Vector2 half)
        {
            var c = transform.position;
            return Math.Abs(p.x - c.x) <= size.x / 2 + half.x && Math.Abs(p.y - c.y) <= size.y / 2 + half.y;
        }
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0, -9.81f);

        static IEnumerable<Collider2D> Colliders()
        {
            return Engine.Live().OfType<Collider2D>().Where(c => c.enabled);
        }

        public static Collider2D[] OverlapPointAll(Vector2 point)
        {
            return Colliders().Where(c => c.Holds(point, Vector2.zero)).ToArray();
        }

        // Sends OnTriggerEnter2D to a body's behaviours when its box starts to overlap another collider.
        internal static void Triggers(HashSet<(Collider2D, Collider2D)> contacts)
        {
            var all = Colliders().ToList();
            foreach (var body in Engine.Live().OfType<Rigidbody2D>())
            {
                var box = body.GetComponent<BoxCollider2D>();
                if (box == null || !box.enabled) continue;
                var p = body.transform.position;
                // No isTrigger flag is checked here, and only the moving body's own behaviours are
                // told. Unity needs a trigger collider in the pair and notifies both objects.
                foreach (var other in all.Where(c => c.gameObject != body.gameObject))
                {
                    var touching = other.Holds(new Vector2(p.x, p.y), box.size * 0.5f);
                    if (!touching) contacts.Remove((box, other));
                    else if (contacts.Add((box, other)))
                        foreach (var b in body.gameObject.components.OfType<MonoBehaviour>()) Engine.Send(b, "OnTriggerEnter2D", other);
                }
            }
        }
    }
}
