// Stand-in for the engine's physics (UnityEngine): plain bodies, box-overlap contacts and raycasts against collider bounds.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public enum ForceMode { Force, Impulse, VelocityChange }

    public enum RigidbodyConstraints { None = 0 }

    public class Rigidbody : Component
    {
        Vector3 m_velocity, m_angularVelocity, m_accel, m_angAccel;
        bool m_sleeping = true;
        float m_restTime;

        public float mass = 1f;
        public float angularDrag = 0.05f;
        public float maxAngularVelocity = 7f;
        public Vector3 centerOfMass;
        public RigidbodyConstraints constraints;

        public Vector3 velocity
        {
            get { return m_velocity; }
            set { m_velocity = value; if (value.sqrMagnitude > 0f) WakeUp(); }
        }
        public Vector3 angularVelocity
        {
            get { return m_angularVelocity; }
            set { m_angularVelocity = value; if (value.sqrMagnitude > 0f) WakeUp(); }
        }

        public Vector3 position { get { return transform.position; } }

        public bool IsSleeping() { return m_sleeping; }
        public void Sleep() { m_sleeping = true; m_velocity = m_angularVelocity = m_accel = m_angAccel = Vector3.zero; m_restTime = 0f; }
        public void WakeUp() { m_sleeping = false; m_restTime = 0f; }

        public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
        public void AddForce(float x, float y, float z) { AddForce(new Vector3(x, y, z), ForceMode.Force); }
        public void AddForce(Vector3 force, ForceMode mode)
        {
            float m = mass > 0f ? mass : 1f;
            switch (mode)
            {
                case ForceMode.Force: m_accel += force / m; break;
                case ForceMode.Impulse: m_velocity += force / m; break;
                default: m_velocity += force; break;
            }
            WakeUp();
        }

        // Torque is divided by the mass (a plain stand-in for the inertia).
        public void AddTorque(Vector3 torque) { AddTorque(torque, ForceMode.Force); }
        public void AddTorque(Vector3 torque, ForceMode mode)
        {
            float m = mass > 0f ? mass : 1f;
            switch (mode)
            {
                case ForceMode.Force: m_angAccel += torque / m; break;
                case ForceMode.Impulse: m_angularVelocity += torque / m; break;
                default: m_angularVelocity += torque; break;
            }
            WakeUp();
        }

        public void AddForceAtPosition(Vector3 force, Vector3 pos, ForceMode mode)
        {
            AddForce(force, mode);
            // The lever arm is measured from the transform's position, so centerOfMass has no
            // effect here, unlike Unity, which measures it from the body's world centre of mass.
            AddTorque(Vector3.Cross(pos - transform.position, force), mode);
        }

        // Force falls off linearly from the explosion to its radius; upwardsModifier lowers the
        // explosion's centre, which tilts the push upwards.
        public void AddExplosionForce(float force, Vector3 pos, float radius, float upwardsModifier)
        {
            Vector3 d = transform.position - pos;
            float dist = d.magnitude;
            if (radius > 0f && dist > radius) return;
            Vector3 dir = (d + Vector3.up * upwardsModifier).normalized;
            if (dir == Vector3.zero) dir = Vector3.up;
            float f = radius > 0f ? force * (1f - dist / radius) : force;
            AddForce(dir * f);
        }

        /// <summary>
        /// The move takes effect at once in this stub; in Unity, MovePosition is applied during the
        /// next physics step, not when it is called.
        /// </summary>
        public void MovePosition(Vector3 pos) { transform.position = pos; WakeUp(); }

        internal void Integrate(float dt)
        {
            if (m_sleeping) { m_accel = m_angAccel = Vector3.zero; return; }
            // Gravity acts on every awake body here, with no per-body switch, unlike Unity, where
            // a body can turn gravity off with useGravity.
            m_velocity += Physics.gravity * dt;
            m_velocity += m_accel * dt;
            m_angularVelocity += m_angAccel * dt;
            m_accel = m_angAccel = Vector3.zero;
            m_angularVelocity *= Math.Max(0f, 1f - angularDrag * dt);
            if (m_angularVelocity.magnitude > maxAngularVelocity) m_angularVelocity = m_angularVelocity.normalized * maxAngularVelocity;
            Transform t = transform;
            t.position = t.position + m_velocity * dt;
            float w = m_angularVelocity.magnitude;
            if (w > 1e-6f) t.rotation = Quaternion.AngleAxis(w * dt * Mathf.Rad2Deg, m_angularVelocity / w) * t.rotation;
        }

        // Comes to rest when its speed stays very small for half a second.
        internal void CheckRest(float dt)
        {
            if (m_sleeping) return;
            if (m_velocity.sqrMagnitude < 0.04f && m_angularVelocity.sqrMagnitude < 0.09f)
            {
                m_restTime += dt;
                if (m_restTime >= 0.5f) Sleep();
            }
            else m_restTime = 0f;
        }

        internal void SetVelocityQuiet(Vector3 v) { m_velocity = v; }
        internal void DampSpin(float f) { m_angularVelocity *= f; }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger;

        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody r = t.GetComponent<Rigidbody>();
                    if (r != null) return r;
                }
                return null;
            }
        }

        internal virtual Vector3 LocalSize { get { return Vector3.one; } }

        // World box of the collider: its centre and size through the transform's position, rotation and scale.
        public virtual Bounds bounds
        {
            get { return Physics.WorldBox(transform, Vector3.zero, LocalSize); }
        }

        // A disabled collider, or one whose object is inactive, is not in the physics scene: no hit.
        public bool Raycast(Ray ray, out RaycastHit hit, float distance)
        {
            hit = new RaycastHit();
            float d;
            // The test is against the world box from bounds, not the collider's shape, so a sphere
            // or a rotated box reports hits in its box's corners, unlike Unity, which tests the
            // actual shape.
            if (!enabled || !gameObject.activeInHierarchy || !Physics.Slab(bounds, ray.origin, ray.direction, out d) || d > distance) return false;
            hit.distance = d; hit.point = ray.origin + ray.direction * d;
            return true;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
        internal override Vector3 LocalSize { get { return size; } }
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
        public override Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                float k = Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
                return new Bounds(transform.position, Vector3.one * (2f * radius * k));
            }
        }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
    }

    public class Collision
    {
        public Collider collider;
        /// <summary>
        /// Always the collider's object here; Unity gives the object of the other side's Rigidbody
        /// when it has one, which can be a parent of the collider.
        /// </summary>
        public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

        sealed class PairKey : IEqualityComparer<(Collider, Collider)>
        {
            public bool Equals((Collider, Collider) a, (Collider, Collider) b)
            {
                return (ReferenceEquals(a.Item1, b.Item1) && ReferenceEquals(a.Item2, b.Item2))
                    || (ReferenceEquals(a.Item1, b.Item2) && ReferenceEquals(a.Item2, b.Item1));
            }
            public int GetHashCode((Collider, Collider) p) { return RuntimeHelpers.GetHashCode(p.Item1) ^ RuntimeHelpers.GetHashCode(p.Item2); }
        }

        static HashSet<(Collider, Collider)> s_pairs = new HashSet<(Collider, Collider)>(new PairKey());

        internal static void ResetState()
        {
            s_pairs.Clear();
            gravity = new Vector3(0f, -9.81f, 0f);
        }

        static bool Alive(Component c) { return c != null && c.gameObject != null && c.gameObject.activeInHierarchy; }

        static void Send(Collider c, Rigidbody body, string msg, object arg)
        {
            if (!Alive(c)) return;
            Runtime.Send(c.gameObject, msg, arg, true, SendMessageOptions.DontRequireReceiver, false);
            if (body != null && Alive(body) && body.gameObject != c.gameObject)
                Runtime.Send(body.gameObject, msg, arg, true, SendMessageOptions.DontRequireReceiver, false);
        }

        internal static void Simulate(float dt)
        {
            foreach (Rigidbody r in Runtime.Live<Rigidbody>()) r.Integrate(dt);

            List<Collider> cols = new List<Collider>();
            foreach (Collider c in Runtime.Live<Collider>()) if (c.enabled) cols.Add(c);
            int n = cols.Count;
            Bounds[] box = new Bounds[n];
            Rigidbody[] body = new Rigidbody[n];
            for (int i = 0; i < n; i++) { box[i] = cols[i].bounds; body[i] = cols[i].attachedRigidbody; }

            HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>(new PairKey());
            for (int i = 0; i < n; i++)
            {
                for (int j = i + 1; j < n; j++)
                {
                    Collider a = cols[i], b = cols[j];
                    Rigidbody ra = body[i], rb = body[j];
                    if (ra == null && rb == null) continue;
                    if (ReferenceEquals(ra, rb)) continue;
                    if (!Alive(a) || !Alive(b) || !a.enabled || !b.enabled) continue;
                    // A pair begins on a real overlap (with the messages), or silently on mere touching when
                    // neither side moves (a resting contact); it lasts while the boxes touch.
                    var key = (a, b);
                    bool began = !s_pairs.Contains(key);
                    if (!Touch(box[i], box[j], 1e-4f)) continue;
                    if (began && !Touch(box[i], box[j], -1e-3f))
                    {
                        if (Resting(ra) && Resting(rb)) now.Add(key);
                        continue;
                    }
                    now.Add(key);
                    if (a.isTrigger || b.isTrigger)
                    {
                        string msg = began ? "OnTriggerEnter" : "OnTriggerStay";
                        Send(a, ra, msg, b);
                        Send(b, rb, msg, a);
                        continue;
                    }
                    // No OnCollisionStay is sent for a continuing contact in this stub, unlike
                    // Unity, which sends it every physics step while the colliders keep touching.
                    if (began)
                    {
                        Vector3 ca = a.bounds.center, cb = b.bounds.center;
                        Send(a, ra, "OnCollisionEnter", new Collision { collider = b });
                        Send(b, rb, "OnCollisionEnter", new Collision { collider = a });
                        // A script that moved either side in its message has placed it: no response.
                        if (!Alive(a) || !Alive(b) || a.bounds.center != ca || b.bounds.center != cb) continue;
                    }
                    Resolve(a, ra, b, rb, began);
                    box[i] = a.bounds; box[j] = b.bounds;
                }
            }

            foreach (var p in s_pairs)
            {
                if (now.Contains(p)) continue;
                Collider a = p.Item1, b = p.Item2;
                bool trig = (a != null && a.isTrigger) || (b != null && b.isTrigger);
                if (Alive(a) && Alive(b))
                {
                    string msg = trig ? "OnTriggerExit" : "OnCollisionExit";
                    Send(a, a.attachedRigidbody, msg, trig ? (object)b : new Collision { collider = b });
                    Send(b, b.attachedRigidbody, msg, trig ? (object)a : new Collision { collider = a });
                }
                // A body that loses a contact (its support went away) wakes up.
                if (!trig)
                {
                    if (Alive(a) && a.attachedRigidbody != null) a.attachedRigidbody.WakeUp();
                    if (Alive(b) && b.attachedRigidbody != null) b.attachedRigidbody.WakeUp();
                }
            }
            s_pairs = now;

            foreach (Rigidbody r in Runtime.Live<Rigidbody>()) r.CheckRest(dt);
        }

        static bool Resting(Rigidbody r) { return r == null || r.IsSleeping(); }

        static bool Touch(Bounds a, Bounds b, float e)
        {
            Vector3 a0 = a.min, a1 = a.max, b0 = b.min, b1 = b.max;
            return a0.x <= b1.x + e && b0.x <= a1.x + e && a0.y <= b1.y + e && b0.y <= a1.y + e && a0.z <= b1.z + e && b0.z <= a1.z + e;
        }

        // Contact response: a new hit between two bodies swaps their velocities; a body against a
        // static (or kinematic, or resting) collider is pushed out along the axis of least overlap
        // and loses its motion into it, with a little friction along it.
        static void Resolve(Collider a, Rigidbody ra, Collider b, Rigidbody rb, bool began)
        {
            bool da = ra != null, db = rb != null;
            if (!da && !db) return;
            if (began && da && db && (ra.velocity - rb.velocity).sqrMagnitude > 0.01f)
            {
                Vector3 va = ra.velocity, vb = rb.velocity;
                ra.SetVelocityQuiet(vb); rb.SetVelocityQuiet(va);
                ra.WakeUp(); rb.WakeUp();
                return;
            }
            if (da && db)
            {
                if (ra.IsSleeping() && !rb.IsSleeping()) da = false;
                else if (rb.IsSleeping() && !ra.IsSleeping()) db = false;
                else if (ra.IsSleeping() && rb.IsSleeping()) return;
            }
            Bounds A = a.bounds, B = b.bounds;
            Vector3 d = A.center - B.center;
            Vector3 pen = A.extents + B.extents - new Vector3(Math.Abs(d.x), Math.Abs(d.y), Math.Abs(d.z));
            Vector3 nrm;
            float depth;
            if (pen.x <= pen.y && pen.x <= pen.z) { nrm = new Vector3(d.x >= 0 ? 1 : -1, 0, 0); depth = pen.x; }
            else if (pen.y <= pen.z) { nrm = new Vector3(0, d.y >= 0 ? 1 : -1, 0); depth = pen.y; }
            else { nrm = new Vector3(0, 0, d.z >= 0 ? 1 : -1); depth = pen.z; }
            if (depth < 0f) depth = 0f;
            if (da && db)
            {
                ra.transform.position += nrm * (depth * 0.5f);
                rb.transform.position -= nrm * (depth * 0.5f);
                float ua = Vector3.Dot(ra.velocity, nrm), ub = Vector3.Dot(rb.velocity, nrm);
                if (ua - ub < 0f)
                {
                    float ma = Math.Max(ra.mass, 1e-3f), mb = Math.Max(rb.mass, 1e-3f);
                    float u = (ua * ma + ub * mb) / (ma + mb);
                    ra.SetVelocityQuiet(ra.velocity + nrm * (u - ua));
                    rb.SetVelocityQuiet(rb.velocity + nrm * (u - ub));
                }
                return;
            }
            Rigidbody r = da ? ra : rb;
            if (!da) nrm = -nrm;
            r.transform.position += nrm * depth;
            Vector3 v = r.velocity;
            float into = Vector3.Dot(v, nrm);
            if (into < 0f) v -= nrm * into;
            Vector3 along = v - nrm * Vector3.Dot(v, nrm);
            float s = along.magnitude, cut = 5f * Time.deltaTime;
            if (s > 0f) v -= along * (Math.Min(s, cut) / s);
            r.SetVelocityQuiet(v);
            r.DampSpin(Math.Max(0f, 1f - 2f * Time.deltaTime));
        }

        internal static Bounds WorldBox(Transform t, Vector3 localCenter, Vector3 localSize)
        {
            Vector3 s = t.lossyScale;
            Vector3 e = Vector3.Scale(localSize, new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z))) * 0.5f;
            Quaternion q = t.rotation;
            Vector3 ax = q * new Vector3(e.x, 0, 0), ay = q * new Vector3(0, e.y, 0), az = q * new Vector3(0, 0, e.z);
            Vector3 ext = new Vector3(Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x),
                                      Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y),
                                      Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
            return new Bounds(t.TransformPoint(localCenter), ext * 2f);
        }

        // Ray against a box (slab test); no hit when the ray starts inside it.
        internal static bool Slab(Bounds b, Vector3 o, Vector3 dir, out float dist)
        {
            dist = 0f;
            Vector3 lo = b.min, hi = b.max;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            int axis = -1;
            for (int i = 0; i < 3; i++)
            {
                float oi = o[i], di = dir[i];
                if (Math.Abs(di) < 1e-9f) { if (oi < lo[i] || oi > hi[i]) return false; continue; }
                float t1 = (lo[i] - oi) / di, t2 = (hi[i] - oi) / di;
                if (t1 > t2) { float x = t1; t1 = t2; t2 = x; }
                if (t1 > tmin) { tmin = t1; axis = i; }
                if (t2 < tmax) tmax = t2;
                if (tmin > tmax) return false;
            }
            if (axis < 0 || tmin < 0f) return false;
            dist = tmin;
            return true;
        }

        // Whether the ray hits any enabled collider's bounds.
        public static bool Raycast(Vector3 origin, Vector3 direction, float distance)
        {
            Ray ray = new Ray(origin, direction);
            foreach (Collider c in Runtime.Live<Collider>())
            {
                RaycastHit h;
                if (c.Raycast(ray, out h, distance)) return true;
            }
            return false;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius)
        {
            List<Collider> found = new List<Collider>();
            foreach (Collider c in Runtime.Live<Collider>())
                if (c.enabled && c.bounds.SqrDistance(position) <= radius * radius) found.Add(c);
            return found.ToArray();
        }
    }
}
