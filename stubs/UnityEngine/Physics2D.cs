// Stand-in for UnityEngine's 2D physics: Circle and Box colliders (no rotation), OverlapCircleAll
// with layer masks, and OnTriggerEnter2D/OnTriggerExit2D between overlapping enabled colliders,
// checked each fixed step. Only the members the game calls.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public abstract class Collider2D : Behaviour
    {
        public Vector2 offset;
        public bool isTrigger;
        internal Vector2 worldCenter { get { return transform.TransformPoint(offset); } }
        internal float scale { get { Vector3 s = transform.lossyScale; return Math.Max(Math.Abs(s.x), Math.Abs(s.y)); } }
        /// <summary>Distance from the world point to the shape (0 inside).</summary>
        internal abstract float distanceTo(Vector2 p);
        internal abstract float reach { get; }
        internal bool live { get { return !m_Destroyed && !m_DestroyPending && enabled && gameObject.activeInHierarchy && gameObject.isLive; } }
    }

    public sealed class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        internal override float reach { get { return radius * scale; } }
        internal override float distanceTo(Vector2 p) { return Math.Max(0f, (p - worldCenter).magnitude - reach); }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        internal override float reach { get { return 0f; } }
        internal override float distanceTo(Vector2 p)
        {
            Vector3 s = transform.lossyScale;
            Vector2 half = new Vector2(Math.Abs(size.x * s.x) / 2f, Math.Abs(size.y * s.y) / 2f);
            Vector2 d = p - worldCenter;
            float dx = Math.Max(0f, Math.Abs(d.x) - half.x), dy = Math.Max(0f, Math.Abs(d.y) - half.y);
            return (float)Math.Sqrt(dx * dx + dy * dy);
        }
        internal Vector2 closest(Vector2 p)
        {
            Vector3 s = transform.lossyScale;
            Vector2 c = worldCenter, half = new Vector2(Math.Abs(size.x * s.x) / 2f, Math.Abs(size.y * s.y) / 2f);
            return new Vector2(Mathf.Clamp(p.x, c.x - half.x, c.x + half.x), Mathf.Clamp(p.y, c.y - half.y, c.y + half.y));
        }
    }

    public static class Physics2D
    {
        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask)
        {
            List<Collider2D> hits = new List<Collider2D>();
            foreach (Collider2D c in allColliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                if (c.distanceTo(point) <= radius) hits.Add(c);
            }
            return hits.ToArray();
        }

        static List<Collider2D> allColliders()
        {
            List<Collider2D> list = new List<Collider2D>();
            foreach (GameObject go in Engine.allLiveObjects())
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.m_Components) if (c is Collider2D col && col.live) list.Add(col);
            }
            return list;
        }

        static bool overlap(Collider2D a, Collider2D b)
        {
            if (a is BoxCollider2D ba && b is BoxCollider2D bb) return bb.distanceTo(ba.closest(bb.worldCenter)) <= 0f;
            if (a is BoxCollider2D) return overlap(b, a);
            return b.distanceTo(a.worldCenter) <= a.reach;
        }

        static long key(Collider2D a, Collider2D b) { return a.GetInstanceID() > b.GetInstanceID() ? key(b, a) : ((long)a.GetInstanceID() << 32) | (uint)b.GetInstanceID(); }

        /// <summary>Sends trigger enter/exit to both objects' behaviours for pairs that started or stopped overlapping.</summary>
        internal static void simulate(HashSet<long> touching)
        {
            List<Collider2D> all = allColliders();
            Dictionary<int, Collider2D> byId = new Dictionary<int, Collider2D>();
            foreach (Collider2D c in all) byId[c.GetInstanceID()] = c;
            HashSet<long> now = new HashSet<long>();
            List<(Collider2D, Collider2D)> entered = new List<(Collider2D, Collider2D)>();
            for (int i = 0; i < all.Count; i++)
            {
                for (int j = i + 1; j < all.Count; j++)
                {
                    // The isTrigger flag is never read: any two overlapping live colliders on
                    // different objects count, with no Rigidbody2D needed, whereas Unity sends
                    // OnTriggerEnter2D only when at least one of the pair is a trigger and a
                    // Rigidbody2D is involved.
                    if (all[i].gameObject == all[j].gameObject || !overlap(all[i], all[j])) continue;
                    long k = key(all[i], all[j]);
                    now.Add(k);
                    if (!touching.Contains(k)) entered.Add((all[i], all[j]));
                }
            }
            List<(Collider2D, Collider2D)> exited = new List<(Collider2D, Collider2D)>();
            foreach (long k in touching)
            {
                if (now.Contains(k)) continue;
                byId.TryGetValue((int)(k >> 32), out Collider2D a);
                byId.TryGetValue((int)(uint)k, out Collider2D b);
                if (a != null && b != null) exited.Add((a, b));
            }
            touching.Clear();
            touching.UnionWith(now);
            foreach ((Collider2D a, Collider2D b) in entered) { send(a, b, "OnTriggerEnter2D"); send(b, a, "OnTriggerEnter2D"); }
            foreach ((Collider2D a, Collider2D b) in exited) { send(a, b, "OnTriggerExit2D"); send(b, a, "OnTriggerExit2D"); }
        }

        static void send(Collider2D self, Collider2D other, string message)
        {
            if (self.m_Destroyed) return;
            foreach (Component c in self.gameObject.m_Components.ToArray())
            {
                // Disabled behaviours get nothing here, while Unity also sends trigger messages to
                // disabled MonoBehaviours.
                if (c is MonoBehaviour mb && mb.enabled && mb.m_Awoken) Engine.invoke(mb, message, other);
            }
        }
    }
}
