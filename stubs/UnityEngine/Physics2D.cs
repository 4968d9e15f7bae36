// Stand-in for the game engine's 2D physics (UnityEngine): box colliders as world-aligned boxes,
// ray, line and circle queries, bodies that fall, move and stop against solid colliders one axis
// at a time, and the trigger and collision messages after each step, between layers that the
// layer collision rules let touch. Joints hold their settings only.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode2D
    {
        Force,
        Impulse
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform => collider?.transform;
        public Rigidbody2D rigidbody => collider?.attachedRigidbody;

        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public Rigidbody2D rigidbody => collider.attachedRigidbody;
        public GameObject gameObject => rigidbody != null ? rigidbody.gameObject : collider.gameObject;
        public Transform transform => gameObject.transform;
    }

    public abstract class Collider2D : Behaviour
    {
        private static int nextId;
        internal readonly int id = nextId++;

        [SerializeField] private bool m_IsTrigger;

        public bool isTrigger
        {
            get => m_IsTrigger;
            set => m_IsTrigger = value;
        }

        /// <summary>The body on this object or on a parent.</summary>
        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();

        public abstract Bounds bounds { get; }

        internal override void OnAdded() => Physics2D.colliders.Add(this);
        internal override void OnRemoved() => Physics2D.colliders.Remove(this);
    }

    public class BoxCollider2D : Collider2D
    {
        [SerializeField] private Vector2 m_Size = Vector2.one;
        [SerializeField] private Vector2 m_Offset;
        [SerializeField] private float m_EdgeRadius;

        public Vector2 size
        {
            get => m_Size;
            set => m_Size = value;
        }

        public Vector2 offset
        {
            get => m_Offset;
            set => m_Offset = value;
        }

        public float edgeRadius
        {
            get => m_EdgeRadius;
            set => m_EdgeRadius = value;
        }

        /// <summary>The world box around the transformed corners, grown by the edge radius.</summary>
        public override Bounds bounds
        {
            get
            {
                var half = m_Size / 2;
                Vector2 min = new Vector2(float.MaxValue, float.MaxValue), max = -min;
                for (int i = 0; i < 4; i++)
                {
                    Vector2 corner = transform.TransformPoint(m_Offset + new Vector2(i % 2 == 0 ? -half.x : half.x, i < 2 ? -half.y : half.y));
                    min = new Vector2(Math.Min(min.x, corner.x), Math.Min(min.y, corner.y));
                    max = new Vector2(Math.Max(max.x, corner.x), Math.Max(max.y, corner.y));
                }
                var b = new Bounds();
                b.SetMinMax(min - Vector2.one * m_EdgeRadius, max + Vector2.one * m_EdgeRadius);
                return b;
            }
        }
    }

    public class Rigidbody2D : Component
    {
        [SerializeField] private Vector2 m_Velocity;
        [SerializeField] private float m_AngularVelocity;
        [SerializeField] private bool m_IsKinematic;
        [SerializeField] private float m_Mass = 1;
        [SerializeField] private float m_Drag;
        [SerializeField] private float m_GravityScale = 1;
        internal Vector2 force;

        public Vector2 velocity { get => m_Velocity; set => m_Velocity = value; }
        public float angularVelocity { get => m_AngularVelocity; set => m_AngularVelocity = value; }
        public bool isKinematic { get => m_IsKinematic; set => m_IsKinematic = value; }
        public float mass { get => m_Mass; set => m_Mass = value; }
        public float drag { get => m_Drag; set => m_Drag = value; }
        public float gravityScale { get => m_GravityScale; set => m_GravityScale = value; }

        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            if (mode == ForceMode2D.Impulse) m_Velocity += force / m_Mass;
            else this.force += force;
        }

        internal override void OnAdded() => Physics2D.bodies.Add(this);
        internal override void OnRemoved() => Physics2D.bodies.Remove(this);
    }

    public struct JointSuspension2D
    {
        public float dampingRatio { get; set; }
        public float frequency { get; set; }
        public float angle { get; set; }
    }

    public abstract class Joint2D : Behaviour
    {
        [SerializeField] private Rigidbody2D m_ConnectedBody;
        [SerializeField] private Vector2 m_Anchor;
        [SerializeField] private Vector2 m_ConnectedAnchor;

        public Rigidbody2D connectedBody { get => m_ConnectedBody; set => m_ConnectedBody = value; }
        public Vector2 anchor { get => m_Anchor; set => m_Anchor = value; }
        public Vector2 connectedAnchor { get => m_ConnectedAnchor; set => m_ConnectedAnchor = value; }
    }

    public class HingeJoint2D : Joint2D { }

    public class WheelJoint2D : Joint2D
    {
        [SerializeField] private JointSuspension2D m_Suspension;

        public JointSuspension2D suspension { get => m_Suspension; set => m_Suspension = value; }
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        private const float Skin = 1e-4f;

        internal static readonly List<Collider2D> colliders = new List<Collider2D>();
        internal static readonly List<Rigidbody2D> bodies = new List<Rigidbody2D>();
        private static HashSet<(Collider2D, Collider2D)> triggers = new HashSet<(Collider2D, Collider2D)>();
        private static HashSet<(Collider2D, Collider2D)> touches = new HashSet<(Collider2D, Collider2D)>();
        /// <summary>Per layer, the layers it does not touch (bit n for layer n).</summary>
        private static readonly int[] ignoredLayers = new int[32];

        public static Vector2 gravity { get; set; } = new Vector2(0, -9.81f);
        public static bool queriesStartInColliders { get; set; } = true;
        public static bool queriesHitTriggers { get; set; } = true;

        static Physics2D()
        {
            EngineLoop.PhysicsStep += Simulate;
        }

        /// <summary>Colliders on the two layers pass through each other and get no messages.</summary>
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            foreach (var (a, b) in new[] { (layer1, layer2), (layer2, layer1) })
                ignoredLayers[a] = ignore ? ignoredLayers[a] | 1 << b : ignoredLayers[a] & ~(1 << b);
        }

        private static bool Ignored(Collider2D a, Collider2D b) => (ignoredLayers[a.gameObject.layer] & 1 << b.gameObject.layer) != 0;

        private static IEnumerable<Collider2D> Queryable(int layerMask) => colliders.Where(c =>
            c.isActiveAndEnabled && (layerMask & (1 << c.gameObject.layer)) != 0 && (queriesHitTriggers || !c.isTrigger));

        /// <summary>
        /// The nearest collider on the mask's layers along the ray. One met only at the ray's very end
        /// is missed: in the engine resting bodies keep a contact gap, so a ray to the pivot of a body
        /// standing on the ground ends above it.
        /// </summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity,
            int layerMask = DefaultRaycastLayers)
        {
            var hit = new RaycastHit2D { distance = float.MaxValue };
            var dir = direction.normalized;
            foreach (var c in Queryable(layerMask))
            {
                var b = c.bounds;
                if (!queriesStartInColliders && Inside(b, origin)) continue;
                if (RayBox(origin, dir, distance, b, out float t) && t < hit.distance && t < distance - Skin)
                {
                    hit = new RaycastHit2D { collider = c, distance = t, point = origin + dir * t };
                }
            }
            return hit.collider == null ? new RaycastHit2D() : hit;
        }

        public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask = DefaultRaycastLayers) =>
            Raycast(start, end - start, (end - start).magnitude, layerMask);

        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask = DefaultRaycastLayers) =>
            OverlapCircleAll(point, radius, layerMask).FirstOrDefault();

        /// <summary>Colliders that reach into the circle, nearest first.</summary>
        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
        {
            return Queryable(layerMask)
                .Select(c => (c, d: Distance(c.bounds, point)))
                .Where(x => x.d <= radius)
                .OrderBy(x => x.d)
                .Select(x => x.c)
                .ToArray();
        }

        private static bool Inside(Bounds b, Vector2 p) => p.x > b.min.x && p.x < b.max.x && p.y > b.min.y && p.y < b.max.y;

        private static float Distance(Bounds b, Vector2 p)
        {
            float dx = Math.Max(Math.Max(b.min.x - p.x, 0), p.x - b.max.x);
            float dy = Math.Max(Math.Max(b.min.y - p.y, 0), p.y - b.max.y);
            return (float)Math.Sqrt(dx * dx + dy * dy);
        }

        private static bool RayBox(Vector2 o, Vector2 d, float maxDistance, Bounds b, out float t)
        {
            float tMin = 0, tMax = maxDistance;
            t = 0;
            for (int axis = 0; axis < 2; axis++)
            {
                float origin = axis == 0 ? o.x : o.y, dir = axis == 0 ? d.x : d.y;
                float min = axis == 0 ? b.min.x : b.min.y, max = axis == 0 ? b.max.x : b.max.y;
                if (Math.Abs(dir) < 1e-9f)
                {
                    if (origin < min || origin > max) return false;
                    continue;
                }
                float t1 = (min - origin) / dir, t2 = (max - origin) / dir;
                if (t1 > t2) (t1, t2) = (t2, t1);
                tMin = Math.Max(tMin, t1);
                tMax = Math.Min(tMax, t2);
                if (tMin > tMax) return false;
            }
            t = tMin;
            return true;
        }

        private static void Simulate(float dt)
        {
            // No script runs during the step, so which colliders are solid, and whose, holds for all of it.
            var solids = colliders.Where(c => c.isActiveAndEnabled && !c.isTrigger).Select(c => (c, body: c.attachedRigidbody)).ToArray();
            foreach (var body in bodies.ToArray())
            {
                if (body.destroyed || !body.gameObject.activeInHierarchy) continue;
                // A kinematic body never moves in this stub. In Unity a kinematic body still moves
                // by its set velocity each step and ignores only gravity and forces.
                if (body.isKinematic)
                {
                    body.force = Vector2.zero;
                    continue;
                }
                var v = body.velocity + (gravity * body.gravityScale + body.force / body.mass) * dt;
                body.force = Vector2.zero;
                body.velocity = v * (1 / (1 + body.drag * dt));
                Move(body, solids, 0, body.velocity.x * dt);
                Move(body, solids, 1, body.velocity.y * dt);
                if (body.angularVelocity != 0)
                    body.transform.rotation = Quaternion.Euler(0, 0, body.angularVelocity * dt) * body.transform.rotation;
            }
            SendContacts();
        }

        /// <summary>Moves the body along one axis until its solid colliders meet another solid collider they touch.</summary>
        private static void Move(Rigidbody2D body, (Collider2D c, Rigidbody2D body)[] solids, int axis, float delta)
        {
            if (delta == 0) return;
            float sign = Math.Sign(delta), allowed = Math.Abs(delta);
            foreach (var a in solids)
            {
                if (a.body != body) continue;
                var A = a.c.bounds;
                foreach (var b in solids)
                {
                    if (b.body == body || Ignored(a.c, b.c)) continue;
                    var B = b.c.bounds;
                    int other = 1 - axis;
                    if (!(Get(A.min, other) < Get(B.max, other) - Skin && Get(A.max, other) > Get(B.min, other) + Skin)) continue;
                    float gap = sign > 0 ? Get(B.min, axis) - Get(A.max, axis) : Get(A.min, axis) - Get(B.max, axis);
                    if (gap < -Skin) continue;
                    // Only the moving body is stopped. The other body is not pushed, even when it
                    // is dynamic, and no friction or bounce is applied, unlike Unity's solver.
                    allowed = Math.Min(allowed, Math.Max(0, gap));
                }
            }
            if (allowed < Math.Abs(delta))
            {
                var v = body.velocity;
                if (axis == 0) v.x = 0; else v.y = 0;
                body.velocity = v;
            }
            var step = axis == 0 ? new Vector3(sign * allowed, 0) : new Vector3(0, sign * allowed);
            body.transform.position += step;
        }

        private static float Get(Vector3 v, int axis) => axis == 0 ? v.x : v.y;

        private static bool Overlap(Bounds a, Bounds b, float margin) =>
            a.min.x < b.max.x + margin && a.max.x > b.min.x - margin && a.min.y < b.max.y + margin && a.max.y > b.min.y - margin;

        /// <summary>Enter, stay and exit messages for overlaps with a trigger, enter and exit for solid touches.</summary>
        private static void SendContacts()
        {
            var newTriggers = new HashSet<(Collider2D, Collider2D)>();
            var newTouches = new HashSet<(Collider2D, Collider2D)>();
            var active = colliders.Where(c => c.isActiveAndEnabled).ToArray();
            foreach (var a in active)
            {
                var bodyA = a.attachedRigidbody;
                if (bodyA == null) continue;
                var boundsA = a.bounds;
                foreach (var b in active)
                {
                    if (b == a) continue;
                    var bodyB = b.attachedRigidbody;
                    if (bodyB == bodyA || (bodyB != null && b.id < a.id) || Ignored(a, b)) continue;
                    var pair = a.id < b.id ? (a, b) : (b, a);
                    if (a.isTrigger || b.isTrigger)
                    {
                        if (Overlap(boundsA, b.bounds, -Skin)) newTriggers.Add(pair);
                    }
                    else if ((!bodyA.isKinematic || (bodyB != null && !bodyB.isKinematic)) && Overlap(boundsA, b.bounds, 1e-3f))
                    {
                        newTouches.Add(pair);
                    }
                }
            }
            foreach (var p in newTriggers) SendPair(p, triggers.Contains(p) ? "OnTriggerStay2D" : "OnTriggerEnter2D", false);
            foreach (var p in triggers.Where(p => !newTriggers.Contains(p)).ToArray()) SendPair(p, "OnTriggerExit2D", false);
            // OnCollisionStay2D is never sent for a touch that lasts across steps. Unity sends it
            // every step while the two colliders stay in contact.
            foreach (var p in newTouches.Where(p => !touches.Contains(p)).ToArray()) SendPair(p, "OnCollisionEnter2D", true);
            foreach (var p in touches.Where(p => !newTouches.Contains(p)).ToArray()) SendPair(p, "OnCollisionExit2D", true);
            triggers = newTriggers;
            touches = newTouches;
        }

        private static void SendPair((Collider2D a, Collider2D b) pair, string message, bool collision)
        {
            Send(pair.a, pair.b, message, collision);
            Send(pair.b, pair.a, message, collision);
        }

        private static void Send(Collider2D self, Collider2D other, string message, bool collision)
        {
            if (self.destroyed || !self.gameObject.activeInHierarchy) return;
            object arg = collision ? new Collision2D { collider = other } : (object)other;
            var targets = new List<GameObject> { self.gameObject };
            var body = self.attachedRigidbody;
            if (body != null && body.gameObject != self.gameObject) targets.Add(body.gameObject);
            foreach (var go in targets)
            {
                foreach (var mb in go.GetComponents<MonoBehaviour>()) EngineLoop.Call(mb, message, arg);
            }
        }
    }
}
