// Stand-in for UnityEngine's Physics2D: queries, and a plain fixed step that moves bodies and sends contact messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Physics2D
    {
        static Dictionary<(Collider2D, Collider2D), bool> last = new Dictionary<(Collider2D, Collider2D), bool>();

        static Physics2D() { Engine.FixedStep += Step; }

        internal static void Hook() { }

        public static int CircleCastNonAlloc(Vector2 origin, float radius, Vector2 direction, RaycastHit2D[] results, float distance, int layerMask)
        {
            var hits = Cast(origin, radius, direction, distance, layerMask);
            int n = Math.Min(hits.Count, results.Length);
            hits.CopyTo(0, results, 0, n);
            return n;
        }

        public static RaycastHit2D[] LinecastAll(Vector2 start, Vector2 end, int layerMask)
        {
            return Cast(start, 0, end - start, (end - start).magnitude, layerMask).ToArray();
        }

        public static int OverlapCircleNonAlloc(Vector2 point, float radius, Collider2D[] results, int layerMask)
        {
            int n = 0;
            foreach (var c in All())
                if (n < results.Length && ((1 << c.gameObject.layer) & layerMask) != 0 && Dist(point, c, out _) < radius) results[n++] = c;
            return n;
        }

        static IEnumerable<Collider2D> All()
        {
            return Engine.LiveObjects.Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<Collider2D>()).Where(c => c.enabled);
        }

        // marches a circle from origin along direction, each move as long as the gap to the collider
        static List<RaycastHit2D> Cast(Vector2 origin, float radius, Vector2 direction, float distance, int layerMask)
        {
            var hits = new List<RaycastHit2D>();
            Vector2 dir = direction.normalized;
            foreach (var c in All())
            {
                if (((1 << c.gameObject.layer) & layerMask) == 0) continue;
                float t = 0;
                for (int i = 0; i < 100 && t <= distance; i++)
                {
                    Vector2 p = origin + dir * t;
                    float d = Dist(p, c, out Vector2 n);
                    if (d - radius <= 1e-4f)
                    {
                        hits.Add(new RaycastHit2D { collider = c, fraction = distance > 0 ? t / distance : 0, point = p - n * d });
                        break;
                    }
                    t += d - radius;
                }
            }
            return hits.OrderBy(h => h.fraction).ToList();
        }

        // signed distance from p to the collider's outline, and the outward normal there
        static float Dist(Vector2 p, Collider2D c, out Vector2 n)
        {
            Vector2 d = p - c.Center, h = c.Half;
            if (c is CircleCollider2D)
            {
                float m = d.magnitude;
                n = m > 1e-6f ? d * (1 / m) : new Vector2(0, 1);
                return m - h.x;
            }
            // Boxes are taken as axis-aligned whatever the object's rotation (only the offset
            // turns, in Center), unlike Unity, whose box collider turns with its transform.
            float sx = d.x < 0 ? -1 : 1, sy = d.y < 0 ? -1 : 1, qx = Math.Abs(d.x) - h.x, qy = Math.Abs(d.y) - h.y;
            if (qx <= 0 && qy <= 0)
            {
                n = qx > qy ? new Vector2(sx, 0) : new Vector2(0, sy);
                return Math.Max(qx, qy);
            }
            var e = new Vector2(Math.Max(qx, 0) * sx, Math.Max(qy, 0) * sy);
            float len = e.magnitude;
            n = e * (1 / len);
            return len;
        }

        // overlap depth of a and b, and the normal that pushes a out of b
        static float Depth(Collider2D a, Collider2D b, out Vector2 n)
        {
            if (a is CircleCollider2D) return a.Half.x - Dist(a.Center, b, out n);
            if (b is CircleCollider2D)
            {
                float d = Depth(b, a, out n);
                n = -n;
                return d;
            }
            Vector2 p = a.Center - b.Center, h = a.Half + b.Half;
            float ox = h.x - Math.Abs(p.x), oy = h.y - Math.Abs(p.y);
            n = ox < oy ? new Vector2(p.x < 0 ? -1 : 1, 0) : new Vector2(0, p.y < 0 ? -1 : 1);
            return Math.Min(ox, oy);
        }

        static readonly int[] shots = { LayerMask.NameToLayer("NewBall"), LayerMask.NameToLayer("Booster") },
            passed = { LayerMask.NameToLayer("Bug"), LayerMask.NameToLayer("FallingBall"), LayerMask.NameToLayer("ExplodedBall") };

        // the project's collision matrix: a shot (a new ball or a booster) flies through the bugs and the falling and exploded balls
        static bool Ignored(Collider2D a, Collider2D b)
        {
            int x = a.gameObject.layer, y = b.gameObject.layer;
            return shots.Contains(x) && passed.Contains(y) || shots.Contains(y) && passed.Contains(x);
        }

        static bool Moves(Collider2D c) { return c.body != null && c.body.bodyType != RigidbodyType2D.Static; }

        static bool Dynamic(Collider2D c) { return c.body != null && c.body.bodyType == RigidbodyType2D.Dynamic; }

        static void Touch(Collider2D a, Collider2D b, Dictionary<(Collider2D, Collider2D), bool> now)
        {
            if (a == b || a.body != null && a.body == b.body || Ignored(a, b)) return;
            bool trigger = a.isTrigger || b.isTrigger, da = Dynamic(a), db = Dynamic(b);
            if (trigger ? !Moves(a) && !Moves(b) : !da && !db) return;
            float d = Depth(a, b, out Vector2 n);
            if (d <= 0) return;
            if (!now.ContainsKey((b, a))) now[(a, b)] = trigger;
            if (trigger) return;
            // Friction on PhysicsMaterial2D is never read here, so bodies slide along surfaces
            // freely, whereas Unity's solver applies it.
            float e = Math.Max(a.sharedMaterial?.bounciness ?? 0, b.sharedMaterial?.bounciness ?? 0);
            if (da) Push(a.body, n, db ? d / 2 : d, e);
            if (db) Push(b.body, -n, da ? d / 2 : d, e);
        }

        // moves the body out along n and reflects the part of its velocity that goes into the contact
        static void Push(Rigidbody2D rb, Vector2 n, float d, float e)
        {
            // Only the position changes and bodies never spin here, whereas in Unity a contact can
            // turn a body unless freezeRotation is set.
            rb.transform.position += (Vector3)(n * d);
            float vn = rb.v.x * n.x + rb.v.y * n.y;
            if (vn < 0) rb.v = rb.v - n * ((1 + e) * vn);
        }

        static Rigidbody2D Body(Collider2D c)
        {
            for (var t = c.transform; t != null; t = t.parent)
            {
                var rb = t.GetComponent<Rigidbody2D>();
                if (rb != null) return rb;
            }
            return null;
        }

        static void Step()
        {
            float dt = Time.fixedDeltaTime;
            var cols = All().ToList();
            foreach (var c in cols) c.body = Body(c);
            var now = new Dictionary<(Collider2D, Collider2D), bool>();
            var bodies = Engine.LiveObjects.Where(g => g.activeInHierarchy).Select(g => g.GetComponent<Rigidbody2D>()).Where(rb => rb != null);
            foreach (var rb in bodies.ToList())
            {
                // A slept body stays where it is until velocity or AddForce clears asleep;
                // contacts never wake it here, unlike Unity, where a touching moving body wakes
                // it.
                if (rb.bodyType == RigidbodyType2D.Static || rb.asleep) continue;
                if (rb.bodyType == RigidbodyType2D.Dynamic) rb.v = rb.v + (new Vector2(0, -9.81f * rb.gravityScale) + rb.force) * dt;
                rb.force = Vector2.zero;
                var own = cols.Where(c => c.body == rb).ToList();
                float reach = rb.v.magnitude * dt;
                var near = cols.Where(o => own.Any(c => (o.Center - c.Center).magnitude <= reach + (c.Half + o.Half).magnitude)).ToList();
                // sub-steps of at most 0.05 units, so that a fast ball does not pass through a thin wall
                int steps = (int)Math.Ceiling(reach / 0.05f);
                for (int i = 0; i < steps; i++)
                {
                    rb.transform.position += (Vector3)(rb.v * (dt / steps));
                    foreach (var c in own)
                        foreach (var o in near) Touch(c, o, now);
                }
            }
            // every pair with a moving body, each once
            var done = new HashSet<Collider2D>();
            foreach (var a in cols.Where(Moves).ToList())
            {
                done.Add(a);
                foreach (var b in cols)
                    if (!done.Contains(b)) Touch(a, b, now);
            }
            foreach (var p in now)
            {
                var (a, b) = p.Key;
                bool enter = !last.ContainsKey((a, b)) && !last.ContainsKey((b, a));
                if (p.Value)
                {
                    string m = enter ? "OnTriggerEnter2D" : "OnTriggerStay2D";
                    a.gameObject.SendMessageInternal(m, b);
                    b.gameObject.SendMessageInternal(m, a);
                }
                else
                {
                    string m = enter ? "OnCollisionEnter2D" : "OnCollisionStay2D";
                    a.gameObject.SendMessageInternal(m, new Collision2D(b));
                    b.gameObject.SendMessageInternal(m, new Collision2D(a));
                }
            }
            // Pairs that stopped touching get no OnCollisionExit2D or OnTriggerExit2D and are
            // dropped with the old table, unlike Unity, which sends these exit messages.
            last = now;
        }
    }
}
