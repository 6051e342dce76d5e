// Stand-in for Unity's physics: trigger enter for 2D circles/boxes and 3D boxes under the Rigidbody rule, and a Rigidbody's spin.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }
    public enum CollisionDetectionMode2D { Discrete, Continuous }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public Collider() { Physics.colliders.Add(this); }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
    }

    public class Rigidbody : Component
    {
        public bool isKinematic;
        public float maxAngularVelocity = 7;
        public Vector3 angularVelocity;
        public Rigidbody() { Physics.bodies.Add(this); }

        public void AddRelativeTorque(Vector3 torque, ForceMode mode)
        {
            angularVelocity += transform.rotation * torque * Time.deltaTime;
            if (angularVelocity.magnitude > maxAngularVelocity) angularVelocity = angularVelocity.normalized * maxAngularVelocity;
        }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;
        public Collider2D() { Physics.colliders2D.Add(this); }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);
    }

    public class Rigidbody2D : Component
    {
        public bool isKinematic;
        public CollisionDetectionMode2D collisionDetectionMode;
    }

    public static class Physics
    {
        internal static List<Collider> colliders = new List<Collider>();
        internal static List<Collider2D> colliders2D = new List<Collider2D>();
        internal static List<Rigidbody> bodies = new List<Rigidbody>();
        static HashSet<(Component, Component)> touching = new HashSet<(Component, Component)>();

        static T InParents<T>(Component c) where T : Component
        {
            for (Transform t = c.transform; t != null; t = t.parent)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return null;
        }

        /// <summary>Mouse events go to the object of the collider's Rigidbody, else to the collider's own object.</summary>
        internal static GameObject MouseTarget(Collider c)
        {
            Rigidbody rb = InParents<Rigidbody>(c);
            return rb != null ? rb.gameObject : c.gameObject;
        }

        internal static void Step()
        {
            bodies.RemoveAll(b => b.destroyed);
            foreach (Rigidbody b in bodies.Where(b => !b.isKinematic && b.gameObject.activeInHierarchy))
            {
                Vector3 w = b.angularVelocity * Time.deltaTime;
                if (w.magnitude > 0) b.transform.rotation = AxisRotation(w) * b.transform.rotation;
            }

            colliders.RemoveAll(c => c.destroyed);
            colliders2D.RemoveAll(c => c.destroyed);
            HashSet<(Component, Component)> now = new HashSet<(Component, Component)>();
            Pairs(colliders.Where(c => c.enabled && c.gameObject.activeInHierarchy).ToList(), c => InParents<Rigidbody>(c) != null,
                (a, b) => (a.isTrigger || b.isTrigger) && Overlap3D((BoxCollider)a, (BoxCollider)b), "OnTriggerEnter", now);
            List<Collider2D> loose = colliders2D.Where(c => c.enabled && InParents<Rigidbody2D>(c) == null && c.gameObject.activeInHierarchy).ToList();
            if (loose.Count > 0)
            {
                List<Collider2D> all = colliders2D.Where(c => c.enabled && c.gameObject.activeInHierarchy).ToList();
                Pairs(all, c => InParents<Rigidbody2D>(c) != null, (a, b) => (a.isTrigger || b.isTrigger) && Overlap2D(a, b), "OnTriggerEnter2D", now);
            }
            touching = now;
        }

        static void Pairs<T>(List<T> list, Func<T, bool> hasBody, Func<T, T, bool> overlap, string message, HashSet<(Component, Component)> now) where T : Component
        {
            List<T> withBody = list.Where(hasBody).ToList();
            List<T> without = list.Except(withBody).ToList();
            foreach (T a in withBody)
            {
                foreach (T b in without)
                {
                    if (!overlap(a, b)) continue;
                    now.Add((a, b));
                    if (touching.Contains((a, b))) continue;
                    Enter(a, b, message);
                    Enter(b, a, message);
                }
            }
        }

        static void Enter(Component self, Component other, string message)
        {
            if (self.destroyed || !self.gameObject.activeInHierarchy) return;
            Engine.SendToObject(self.gameObject, message, other);
        }

        static Quaternion AxisRotation(Vector3 w)
        {
            float angle = w.magnitude;
            Vector3 axis = w / angle;
            float s = (float)Math.Sin(angle / 2);
            return new Quaternion(axis.x * s, axis.y * s, axis.z * s, (float)Math.Cos(angle / 2));
        }

        static bool Overlap3D(BoxCollider a, BoxCollider b)
        {
            Vector3 ca = a.transform.TransformPoint(a.center), cb = b.transform.TransformPoint(b.center);
            Vector3 ha = Abs(Vector3.Scale(a.transform.lossyScale, a.size)) / 2, hb = Abs(Vector3.Scale(b.transform.lossyScale, b.size)) / 2;
            return Math.Abs(ca.x - cb.x) <= ha.x + hb.x && Math.Abs(ca.y - cb.y) <= ha.y + hb.y && Math.Abs(ca.z - cb.z) <= ha.z + hb.z;
        }

        static Vector3 Abs(Vector3 v) { return new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z)); }

        static bool Overlap2D(Collider2D a, Collider2D b)
        {
            if (a is BoxCollider2D && b is CircleCollider2D) return Overlap2D(b, a);
            Vector3 ca = a.transform.TransformPoint(a.offset), cb = b.transform.TransformPoint(b.offset);
            Vector3 sa = Abs(a.transform.lossyScale), sb = Abs(b.transform.lossyScale);
            if (a is CircleCollider2D circle)
            {
                float r = circle.radius * Math.Max(sa.x, sa.y);
                if (b is CircleCollider2D other)
                {
                    float r2 = other.radius * Math.Max(sb.x, sb.y);
                    return new Vector2(ca.x - cb.x, ca.y - cb.y) is var d && d.x * d.x + d.y * d.y <= (r + r2) * (r + r2);
                }
                Vector2 half = new Vector2(((BoxCollider2D)b).size.x * sb.x / 2, ((BoxCollider2D)b).size.y * sb.y / 2);
                float dx = ca.x - Mathf.Clamp(ca.x, cb.x - half.x, cb.x + half.x);
                float dy = ca.y - Mathf.Clamp(ca.y, cb.y - half.y, cb.y + half.y);
                return dx * dx + dy * dy <= r * r;
            }
            BoxCollider2D ba = (BoxCollider2D)a, bb = (BoxCollider2D)b;
            return Math.Abs(ca.x - cb.x) <= (ba.size.x * sa.x + bb.size.x * sb.x) / 2 && Math.Abs(ca.y - cb.y) <= (ba.size.y * sa.y + bb.size.y * sb.y) / 2;
        }
    }
}
