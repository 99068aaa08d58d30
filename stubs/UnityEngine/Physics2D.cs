// Stand-in for Unity's 2D trigger physics: Collider2D, BoxCollider2D and CircleCollider2D, whose
// world shapes come from the transform (position, rotation, lossyScale). Each frame, before the
// scripts' updates (Unity's physics step), any two enabled colliders on active objects that overlap
// and of which one is a trigger raise OnTriggerEnter2D on the MonoBehaviours of both objects (each
// told of the other's collider), OnTriggerStay2D while they stay, and OnTriggerExit2D when they part
// or one is disabled or destroyed (at once). No forces or collisions. Part of the Unity stand-in (see README,
// "Stand-ins").
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    [DefaultPlaceholder(typeof(BoxCollider2D))]
    public abstract class Collider2D : Behaviour
    {
        [SerializeField] bool m_IsTrigger;
        [SerializeField] Vector2 m_Offset;

        public bool isTrigger { get => m_IsTrigger; set => m_IsTrigger = value; }
        public Vector2 offset { get => m_Offset; set => m_Offset = value; }

        /// <summary>The world box around the collider (z: the object's depth, no thickness).</summary>
        public Bounds bounds
        {
            get
            {
                Corners(out var min, out var max);
                var b = new Bounds(new Vector3((min.x + max.x) / 2f, (min.y + max.y) / 2f, transform.position.z), new Vector3(max.x - min.x, max.y - min.y, 0f));
                return b;
            }
        }

        /// <summary>The collider's outline in its local space (offset included).</summary>
        internal abstract Vector2[] LocalOutline();

        internal Vector2[] WorldOutline() => LocalOutline().Select(p => (Vector2)transform.TransformPoint(p)).ToArray();

        void Corners(out Vector2 min, out Vector2 max)
        {
            var pts = WorldOutline();
            min = new Vector2(pts.Min(p => p.x), pts.Min(p => p.y));
            max = new Vector2(pts.Max(p => p.x), pts.Max(p => p.y));
        }

        void OnEnable() => Physics2DWorld.Add(this);

        /// <summary>Disabling or destroying a collider ends its contacts at once (both sides hear OnTriggerExit2D while it still has its name).</summary>
        void OnDisable() => Physics2DWorld.Disabled(this);

        void OnDestroy() => Physics2DWorld.Removed(this);
    }

    public sealed class BoxCollider2D : Collider2D
    {
        [SerializeField] Vector2 m_Size = Vector2.one;
        [SerializeField] float m_EdgeRadius;

        public Vector2 size { get => m_Size; set => m_Size = value; }

        internal override Vector2[] LocalOutline()
        {
            var o = offset;
            float hx = Math.Abs(m_Size.x) / 2f + m_EdgeRadius, hy = Math.Abs(m_Size.y) / 2f + m_EdgeRadius;
            return new[] { new Vector2(o.x - hx, o.y - hy), new Vector2(o.x + hx, o.y - hy), new Vector2(o.x + hx, o.y + hy), new Vector2(o.x - hx, o.y + hy) };
        }
    }

    public sealed class CircleCollider2D : Collider2D
    {
        [SerializeField] float m_Radius = 0.5f;

        public float radius { get => m_Radius; set => m_Radius = Mathf.Max(0f, value); }

        /// <summary>A 32-sided polygon standing in for the circle.</summary>
        internal override Vector2[] LocalOutline()
        {
            var pts = new Vector2[32];
            for (int i = 0; i < pts.Length; i++)
            {
                float a = i * Mathf.PI * 2f / pts.Length;
                pts[i] = offset + new Vector2(Mathf.Cos(a), Mathf.Sin(a)) * m_Radius;
            }
            return pts;
        }
    }

    /// <summary>The trigger pass: overlapping pairs each frame, and the messages for pairs that begin, stay and end.</summary>
    internal static class Physics2DWorld
    {
        static readonly HashSet<Collider2D> colliders = new HashSet<Collider2D>(ReferenceEqualityComparer.Instance);
        static readonly HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>(new PairComparer());
        static bool hooked;

        internal static void Add(Collider2D c)
        {
            colliders.Add(c);
            if (hooked) return;
            hooked = true;
            World.FixedFrameUpdate += Step;
            World.Resetting += () => { colliders.Clear(); touching.Clear(); };
        }

        internal static void Removed(Collider2D c) => colliders.Remove(c);

        internal static void Disabled(Collider2D c)
        {
            foreach (var pair in touching.Where(p => ReferenceEquals(p.Item1, c) || ReferenceEquals(p.Item2, c)).ToArray())
            {
                touching.Remove(pair);
                Send(pair.Item1, pair.Item2, "OnTriggerExit2D");
            }
        }

        /// <summary>Pairs by identity (a destroyed collider still names its pair).</summary>
        sealed class PairComparer : IEqualityComparer<(Collider2D, Collider2D)>
        {
            public bool Equals((Collider2D, Collider2D) x, (Collider2D, Collider2D) y) =>
                ReferenceEquals(x.Item1, y.Item1) && ReferenceEquals(x.Item2, y.Item2);

            public int GetHashCode((Collider2D, Collider2D) p) =>
                HashCode.Combine(RuntimeHelpers.GetHashCode(p.Item1), RuntimeHelpers.GetHashCode(p.Item2));
        }

        static bool Live(Collider2D c) => c != null && c.isActiveAndEnabled;

        static void Step()
        {
            var live = colliders.Where(Live).OrderBy(c => c.GetInstanceID()).ToArray();
            var outlines = live.ToDictionary(c => c, c => c.WorldOutline());
            var now = new HashSet<(Collider2D, Collider2D)>(new PairComparer());
            for (int i = 0; i < live.Length; i++)
                for (int j = i + 1; j < live.Length; j++)
                {
                    var a = live[i]; var b = live[j];
                    if (!a.isTrigger && !b.isTrigger) continue;
                    if (a.gameObject == b.gameObject) continue;
                    if (Overlap(outlines[a], outlines[b])) now.Add((a, b));
                }
            foreach (var pair in touching.ToArray())
            {
                if (now.Contains(pair)) continue;
                touching.Remove(pair);
                Send(pair.Item1, pair.Item2, "OnTriggerExit2D");
            }
            foreach (var pair in now)
            {
                if (touching.Add(pair)) Send(pair.Item1, pair.Item2, "OnTriggerEnter2D");
                else Send(pair.Item1, pair.Item2, "OnTriggerStay2D");
            }
            colliders.RemoveWhere(c => ReferenceEquals(c, null) || c.destroyed);
        }

        /// <summary>Each side's scripts hear of the other side's collider (trigger messages reach disabled scripts too, as in Unity).</summary>
        static void Send(Collider2D a, Collider2D b, string message)
        {
            Deliver(a, b, message);
            Deliver(b, a, message);
        }

        static void Deliver(Collider2D to, Collider2D other, string message)
        {
            if (ReferenceEquals(to, null) || to.destroyed || to.gameObject == null || !to.gameObject.activeInHierarchy) return;
            foreach (var c in to.gameObject.GetComponents<MonoBehaviour>())
                if (!c.destroyed) World.CallMessage(c, message, other);
        }

        /// <summary>Convex polygons overlap when no edge normal of either separates them (touching edges do not count).</summary>
        static bool Overlap(Vector2[] p, Vector2[] q)
        {
            return !Separated(p, q) && !Separated(q, p);
        }

        static bool Separated(Vector2[] p, Vector2[] q)
        {
            for (int i = 0; i < p.Length; i++)
            {
                var e = p[(i + 1) % p.Length] - p[i];
                var n = new Vector2(-e.y, e.x);
                if (n.x == 0 && n.y == 0) continue;
                Project(p, n, out float pMin, out float pMax);
                Project(q, n, out float qMin, out float qMax);
                if (pMax <= qMin || qMax <= pMin) return true;
            }
            return false;
        }

        static void Project(Vector2[] pts, Vector2 axis, out float min, out float max)
        {
            min = float.PositiveInfinity; max = float.NegativeInfinity;
            foreach (var pt in pts)
            {
                float d = pt.x * axis.x + pt.y * axis.y;
                if (d < min) min = d;
                if (d > max) max = d;
            }
        }
    }
}
