// Stand-in for UnityEngine physics: AABB/sphere colliders, raycasts, trigger enter/exit, rigidbodies, CharacterController.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }
    [Flags] public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask m) => m.value;
        public static implicit operator LayerMask(int v) => new() { value = v };
        public static int NameToLayer(string layerName)
        {
            foreach (var kv in EngineHost.layers) if (kv.Value == layerName) return kv.Key;
            return -1;
        }
        public static string LayerToName(int layer) => EngineHost.layers.TryGetValue(layer, out var n) ? n : "";
        public static int GetMask(params string[] layerNames)
        {
            int m = 0;
            foreach (var n in layerNames) { var l = NameToLayer(n); if (l >= 0) m |= 1 << l; }
            return m;
        }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform => collider?.transform;
        public Rigidbody rigidbody => collider?.attachedRigidbody;
    }

    public abstract class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
        /// <summary>
        /// These bounds treat the box as axis-aligned and ignore rotation, so a rotated collider
        /// gets a smaller box here than in Unity, whose bounds enclose the rotated shape.
        /// </summary>
        public Bounds bounds { get { Shape(out var c, out var h, out _); return new Bounds(c, h * 2); } }
        internal virtual bool Sphere => false;
        // World centre, half extents (AABB, rotation ignored) and sphere radius.
        internal abstract void Shape(out Vector3 center, out Vector3 half, out float radius);
        internal static Vector3 Abs(Vector3 v) => new(MathF.Abs(v.x), MathF.Abs(v.y), MathF.Abs(v.z));
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        internal override void Shape(out Vector3 c, out Vector3 h, out float r)
        {
            c = transform.TransformPoint(center);
            h = Abs(Vector3.Scale(transform.lossyScale, size * 0.5f));
            r = 0;
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        internal override bool Sphere => true;
        internal override void Shape(out Vector3 c, out Vector3 h, out float r)
        {
            var s = Abs(transform.lossyScale);
            c = transform.TransformPoint(center);
            r = radius * MathF.Max(s.x, MathF.Max(s.y, s.z));
            h = new Vector3(r, r, r);
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        /// <summary>
        /// Raycasts and overlaps treat this capsule as a Y-aligned box, unlike Unity's rounded
        /// capsule with a selectable direction axis.
        /// </summary>
        internal override void Shape(out Vector3 c, out Vector3 h, out float r)
        {
            var s = Abs(transform.lossyScale);
            c = transform.TransformPoint(center);
            r = radius * MathF.Max(s.x, s.z);
            h = new Vector3(r, MathF.Max(height * 0.5f * s.y, r), r);
        }
    }

    public class CharacterController : CapsuleCollider
    {
        public Vector3 velocity { get; private set; }
        /// <summary>
        /// This is always true here, whereas Unity reports whether the last Move touched ground.
        /// </summary>
        public bool isGrounded => true;

        /// <summary>
        /// The move ignores other colliders and always reports Below, unlike Unity, which slides
        /// along colliders and returns the sides it actually hit.
        /// </summary>
        public CollisionFlags Move(Vector3 motion)
        {
            if (!enabled || !gameObject.activeInHierarchy) return CollisionFlags.None;
            transform.position += motion;
            velocity = Time.deltaTime > 0 ? motion / Time.deltaTime : Vector3.zero;
            return CollisionFlags.Below;
        }

        /// <summary>
        /// No gravity is applied and the result is always true, whereas Unity adds gravity and
        /// returns isGrounded.
        /// </summary>
        public bool SimpleMove(Vector3 speed)
        {
            speed.y = 0;
            Move(speed * Time.deltaTime);
            return true;
        }
    }

    public class Rigidbody : Component
    {
        public float mass { get; set; } = 1f;
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }
        public Vector3 linearVelocity { get; set; }
        public Vector3 velocity { get => linearVelocity; set => linearVelocity = value; }
        public Vector3 angularVelocity { get; set; }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (!isKinematic) linearVelocity += Change(force, mode);
        }

        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            if (!isKinematic) angularVelocity += Change(torque, mode);
        }

        Vector3 Change(Vector3 v, ForceMode mode) => mode switch
        {
            ForceMode.Force => v / mass * Time.fixedDeltaTime,
            ForceMode.Acceleration => v * Time.fixedDeltaTime,
            ForceMode.Impulse => v / mass,
            _ => v
        };

        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
        {
            var from = explosionPosition - Vector3.up * upwardsModifier;
            var d = transform.position - from;
            float dist = d.magnitude;
            if (explosionRadius > 0 && dist > explosionRadius) return;
            float k = explosionRadius > 0 ? 1 - dist / explosionRadius : 1;
            AddForce((dist > 1e-5f ? d / dist : Vector3.up) * explosionForce * k, mode);
        }

        /// <summary>
        /// The body steps with the frame delta and has no drag or collision response, unlike
        /// Unity's fixed-step solver.
        /// </summary>
        internal void Tick(float dt)
        {
            if (isKinematic || dt <= 0) return;
            if (useGravity) linearVelocity += Physics.gravity * dt;
            transform.position += linearVelocity * dt;
            var w = angularVelocity;
            if (w.sqrMagnitude > 0) transform.rotation = Quaternion.AngleAxis(w.magnitude * dt * Mathf.Rad2Deg, w) * transform.rotation;
        }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~4, AllLayers = -1;
        public static Vector3 gravity { get; set; } = new(0, -9.81f, 0);
        public static bool queriesHitTriggers { get; set; } = true;
        internal static readonly Dictionary<long, (Collider a, Collider b)> pairs = new();
        internal static readonly HashSet<int> ignored = new();

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            int k = Math.Min(layer1, layer2) * 32 + Math.Max(layer1, layer2);
            if (ignore) ignored.Add(k); else ignored.Remove(k);
        }
        public static bool GetIgnoreLayerCollision(int layer1, int layer2) => ignored.Contains(Math.Min(layer1, layer2) * 32 + Math.Max(layer1, layer2));

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        public static bool Raycast(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Raycast(ray.origin, ray.direction, out _, maxDistance, layerMask, queryTriggerInteraction);
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Raycast(origin, direction, out _, maxDistance, layerMask, queryTriggerInteraction);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            hitInfo = default;
            var dir = direction.normalized;
            if (dir == Vector3.zero) return false;
            bool triggers = queryTriggerInteraction == QueryTriggerInteraction.Collide || queryTriggerInteraction == QueryTriggerInteraction.UseGlobal && queriesHitTriggers;
            float best = maxDistance;
            bool found = false;
            foreach (var c in Colliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0 || c.isTrigger && !triggers) continue;
                if (Hit(c, origin, dir, out var t, out var n) && t <= best)
                {
                    best = t;
                    found = true;
                    hitInfo = new RaycastHit { collider = c, distance = t, point = origin + dir * t, normal = n };
                }
            }
            return found;
        }

        static bool Hit(Collider c, Vector3 o, Vector3 d, out float t, out Vector3 n)
        {
            c.Shape(out var ctr, out var h, out var r);
            n = Vector3.zero;
            t = 0;
            if (c.Sphere)
            {
                var oc = o - ctr;
                float b = Vector3.Dot(oc, d), q = oc.sqrMagnitude - r * r, disc = b * b - q;
                if (q <= 0 || disc < 0) return false;
                t = -b - MathF.Sqrt(disc);
                if (t < 0) return false;
                n = (o + d * t - ctr).normalized;
                return true;
            }
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            int axis = -1;
            for (int i = 0; i < 3; i++)
            {
                float oi = i == 0 ? o.x : i == 1 ? o.y : o.z, di = i == 0 ? d.x : i == 1 ? d.y : d.z;
                float lo = (i == 0 ? ctr.x - h.x : i == 1 ? ctr.y - h.y : ctr.z - h.z), hi = lo + 2 * (i == 0 ? h.x : i == 1 ? h.y : h.z);
                if (MathF.Abs(di) < 1e-9f) { if (oi < lo || oi > hi) return false; continue; }
                float t1 = (lo - oi) / di, t2 = (hi - oi) / di;
                if (t1 > t2) (t1, t2) = (t2, t1);
                if (t1 > tmin) { tmin = t1; axis = i; }
                tmax = MathF.Min(tmax, t2);
                if (tmin > tmax) return false;
            }
            if (tmin < 0 || axis < 0) return false;
            t = tmin;
            float s = -MathF.Sign(axis == 0 ? d.x : axis == 1 ? d.y : d.z);
            n = axis == 0 ? new Vector3(s, 0, 0) : axis == 1 ? new Vector3(0, s, 0) : new Vector3(0, 0, s);
            return true;
        }

        static List<Collider> Colliders() => EngineHost.Live<Collider>().FindAll(c => c.enabled && !c.destroyed);

        struct Body { public Collider c; public Vector3 ctr, half; public float r; }

        static bool Overlap(Body a, Body b)
        {
            if (a.c.Sphere && b.c.Sphere) return (a.ctr - b.ctr).sqrMagnitude <= (a.r + b.r) * (a.r + b.r);
            if (a.c.Sphere || b.c.Sphere)
            {
                var (s, x) = a.c.Sphere ? (a, b) : (b, a);
                var p = new Vector3(Mathf.Clamp(s.ctr.x, x.ctr.x - x.half.x, x.ctr.x + x.half.x), Mathf.Clamp(s.ctr.y, x.ctr.y - x.half.y, x.ctr.y + x.half.y), Mathf.Clamp(s.ctr.z, x.ctr.z - x.half.z, x.ctr.z + x.half.z));
                return (p - s.ctr).sqrMagnitude <= s.r * s.r;
            }
            var d = Collider.Abs(a.ctr - b.ctr);
            return d.x <= a.half.x + b.half.x && d.y <= a.half.y + b.half.y && d.z <= a.half.z + b.half.z;
        }

        /// <summary>
        /// Only OnTriggerEnter and OnTriggerExit are sent here, with no OnTriggerStay or
        /// OnCollision messages, unlike Unity.
        /// </summary>
        internal static void Tick()
        {
            float dt = Time.deltaTime;
            foreach (var rb in EngineHost.Live<Rigidbody>()) if (!rb.destroyed) rb.Tick(dt);
            foreach (var ag in EngineHost.Live<AI.NavMeshAgent>()) if (ag.isActiveAndEnabled) ag.Tick(dt);
            // The engine's physics step comes after Start, so an object made this frame joins at the next one.
            var bs = Colliders().FindAll(c => !c.gameObject.comps.Exists(x => x is MonoBehaviour b && b.awoken && !b.started && b.en))
                .ConvertAll(c => { c.Shape(out var ctr, out var h, out var r); return new Body { c = c, ctr = ctr, half = h, r = r }; });
            var now = new HashSet<long>();
            for (int i = 0; i < bs.Count; i++)
                for (int j = i + 1; j < bs.Count; j++)
                {
                    Collider a = bs[i].c, b = bs[j].c;
                    // A pair can trigger here even when neither side has a Rigidbody, which Unity
                    // requires for trigger events (a CharacterController also counts there).
                    if (!a.isTrigger && !b.isTrigger || !Overlap(bs[i], bs[j]) || GetIgnoreLayerCollision(a.gameObject.layer, b.gameObject.layer)) continue;
                    var ta = a.transform; var tb = b.transform;
                    if (ta.IsChildOf(tb) || tb.IsChildOf(ta)) continue;
                    var ra = a.attachedRigidbody;
                    if (!(ra is null) && ReferenceEquals(ra, b.attachedRigidbody)) continue;
                    if (a.id > b.id) (a, b) = (b, a);
                    long key = (long)a.id << 32 | (uint)b.id;
                    now.Add(key);
                    if (pairs.ContainsKey(key)) continue;
                    pairs[key] = (a, b);
                    Notify(a, b, "OnTriggerEnter");
                }
            foreach (var kv in new List<KeyValuePair<long, (Collider a, Collider b)>>(pairs))
            {
                if (now.Contains(kv.Key)) continue;
                pairs.Remove(kv.Key);
                var (a, b) = kv.Value;
                if (Alive(a) && Alive(b)) Notify(a, b, "OnTriggerExit");
            }
        }

        static bool Alive(Collider c) => !c.destroyed && c.enabled && c.gameObject.inScene && c.gameObject.activeInHierarchy;

        static void Notify(Collider a, Collider b, string msg)
        {
            Send(a, b, msg);
            Send(b, a, msg);
        }

        static void Send(Collider self, Collider other, string msg)
        {
            if (!Alive(self)) return;
            var go = self.gameObject;
            Each(go, other, msg);
            var rb = self.attachedRigidbody;
            if (!(rb is null) && !ReferenceEquals(rb.gameObject, go)) Each(rb.gameObject, other, msg);
        }

        static void Each(GameObject go, Collider other, string msg)
        {
            foreach (var c in go.comps.ToArray())
                if (c is MonoBehaviour && !c.destroyed) Msg.Call(c, msg, other, true);
        }
    }
}
