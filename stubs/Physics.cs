// Stand-in for the Unity engine (the host, not rebuilt here): plain colliders, a character
// controller, line casts, rigidbodies, particle systems, lights and a straight-line nav agent.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public abstract class Collider : Component
    {
        public bool isTrigger;

        internal abstract bool Overlaps(Vector3 centre, float radius);

        /// <summary>How far along the ray the collider is entered, or -1 for a miss or a start inside it.</summary>
        internal abstract float Enter(Vector3 from, Vector3 direction, float length);

        internal static IEnumerable<Collider> Active() => Engine.ActiveComponents().OfType<Collider>().ToArray();
    }

    /// <summary>A sphere round the object's position.</summary>
    public class SphereCollider : Collider
    {
        public float radius = 0.5f;

        /// <summary>
        /// The radius is not scaled by the transform and has no centre offset here, whereas Unity's
        /// sphere collider uses both.
        /// </summary>
        internal override bool Overlaps(Vector3 centre, float r) => Vector3.Distance(centre, transform.position) < r + radius;

        internal override float Enter(Vector3 from, Vector3 direction, float length)
        {
            var m = from - transform.position;
            float b = Vector3.Dot(m, direction), c = m.sqrMagnitude - radius * radius, disc = b * b - c;
            if (c <= 0 || b > 0 || disc < 0) return -1;
            float t = -b - (float)Math.Sqrt(disc);
            return t <= length ? t : -1;
        }
    }

    /// <summary>An axis-aligned box centred on the object's position.</summary>
    public class BoxCollider : Collider
    {
        public Vector3 size = new Vector3(1, 1, 1);

        /// <summary>
        /// The box stays on the world axes even when the object turns, unlike Unity's box collider,
        /// which rotates with its transform.
        /// </summary>
        internal override bool Overlaps(Vector3 centre, float radius)
        {
            var p = transform.position;
            float dx = Gap(centre.x, p.x, size.x), dy = Gap(centre.y, p.y, size.y), dz = Gap(centre.z, p.z, size.z);
            return dx * dx + dy * dy + dz * dz < radius * radius;
        }

        static float Gap(float c, float p, float s) => Math.Max(0, Math.Abs(c - p) - s / 2);

        internal override float Enter(Vector3 from, Vector3 direction, float length)
        {
            var p = transform.position;
            float near = 0, far = length;
            bool Slab(float o, float d, float c, float s)
            {
                float lo = c - s / 2, hi = c + s / 2;
                if (d == 0) return o >= lo && o <= hi;
                float t1 = (lo - o) / d, t2 = (hi - o) / d;
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
                return near <= far;
            }
            if (!Slab(from.x, direction.x, p.x, size.x) || !Slab(from.y, direction.y, p.y, size.y) || !Slab(from.z, direction.z, p.z, size.z)) return -1;
            return near > 0 ? near : -1;
        }
    }

    /// <summary>A sphere of its radius that moves axis by axis, stopping at solid colliders.</summary>
    public class CharacterController : SphereCollider
    {
        readonly HashSet<Collider> inside = new HashSet<Collider>();

        /// <summary>
        /// Each axis step is kept or dropped whole, with no sliding up to contact, and nothing is
        /// returned; Unity's Move slides along surfaces and returns collision flags.
        /// </summary>
        public void Move(Vector3 motion)
        {
            var colliders = Active();
            var solids = colliders.Where(c => c != this && !c.isTrigger).ToArray();
            var p = transform.position;
            foreach (var step in new[] { new Vector3(motion.x, 0, 0), new Vector3(0, motion.y, 0), new Vector3(0, 0, motion.z) })
                if (!solids.Any(c => c.Overlaps(p + step, radius))) p += step;
            transform.position = p;

            var triggers = colliders.Where(c => c.isTrigger && c.Overlaps(p, radius)).ToArray();
            inside.IntersectWith(triggers);
            foreach (var t in triggers)
                if (inside.Add(t))
                    foreach (var script in gameObject.GetComponents<MonoBehaviour>()) Engine.Send(script, "OnTriggerEnter", t);
        }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
    }

    public static class Physics
    {
        /// <summary>The nearest active collider the segment crosses, triggers included.</summary>
        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo)
        {
            hitInfo = default;
            float length = Vector3.Distance(start, end), best = float.MaxValue;
            var direction = (end - start) / length;
            foreach (var c in Collider.Active())
            {
                float t = c.Enter(start, direction, length);
                if (t >= 0 && t < best) { best = t; hitInfo = new RaycastHit { collider = c }; }
            }
            return hitInfo.collider != null;
        }
    }

    public class Rigidbody : Component
    {
        public bool isKinematic;
        public Vector3 velocity, angularVelocity;

        // No body sleeps here, so there is nothing to wake.
        public void WakeUp() { }

        /// <summary>
        /// Only velocity moves the body here, with no gravity, drag or collision, and
        /// angularVelocity turns nothing; Unity's rigidbody falls under gravity by default.
        /// </summary>
        internal override void Step()
        {
            if (!isKinematic) transform.position += velocity * Time.deltaTime;
        }
    }

    public class Rigidbody2D : Component
    {
        public bool isKinematic;
        public Vector2 velocity;
        public float angularVelocity;

        public void WakeUp() { }

        internal override void Step()
        {
            if (!isKinematic) transform.position += new Vector3(velocity.x, velocity.y, 0) * Time.deltaTime;
        }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public bool isPaused { get; private set; }

        public void Play() { isPlaying = true; isPaused = false; }
        public void Pause() { if (isPlaying) { isPlaying = false; isPaused = true; } }
    }

    public class Animator : Behaviour { }

    public class Light : Behaviour
    {
        public Color32 color;
    }
}

namespace UnityEngine.AI
{
    public class NavMeshPath
    {
        public Vector3[] corners = new Vector3[0];
    }

    /// <summary>Goes straight to its destination at its speed while enabled, facing where it goes.</summary>
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public Vector3 velocity { get; set; }
        Vector3 target;
        bool moving;

        public Vector3 destination
        {
            get => moving ? target : transform.position;
            set { target = value; moving = true; }
        }

        // Disabling the agent drops its path; enabling it again does not bring it back.
        void OnDisable() => moving = false;

        /// <summary>
        /// Always succeeds with a straight two-corner path, where Unity's version searches the nav
        /// mesh and can fail.
        /// </summary>
        public bool CalculatePath(Vector3 targetPosition, NavMeshPath path)
        {
            path.corners = new[] { transform.position, targetPosition };
            return true;
        }

        internal override void Step()
        {
            if (!enabled || !moving) return;
            var to = target - transform.position;
            float distance = to.magnitude;
            if (distance <= speed * Time.deltaTime)
            {
                transform.position = target;
                velocity = Vector3.zero;
                moving = false;
                return;
            }
            velocity = to / distance * speed;
            transform.position += velocity * Time.deltaTime;
            transform.Face(to);
        }
    }
}
