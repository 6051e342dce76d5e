// Stand-in for Unity's physics: trigger enter for 2D circles/boxes and 3D boxes under the Rigidbody rule, and a Rigidbody's spin.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Each Step spins non-kinematic Rigidbodies by their angular velocity. It then sends
    /// OnTriggerEnter or OnTriggerEnter2D once for each newly overlapping pair, keeping the
    /// previous step's pairs in touching so that a pair still in contact is not sent again; no stay
    /// or exit messages are sent.
    /// </summary>
    public enum ForceMode { Acceleration }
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
                if (w.magnitude > 0) b.transform.rotation = Quaternion.AxisAngle(w.normalized, (float)(w.magnitude * 180 / Math.PI)) * b.transform.rotation;
            }

            colliders.RemoveAll(c => c.destroyed);
            colliders2D.RemoveAll(c => c.destroyed);
            HashSet<(Component, Component)> now = new HashSet<(Component, Component)>();
            Pairs(colliders.Where(c => c.enabled && c.gameObject.activeInHierarchy).Select(Of).ToList(), "OnTriggerEnter", now);
            List<Collider2D> active2D = colliders2D.Where(c => c.enabled && c.gameObject.activeInHierarchy).ToList();
            if (active2D.Any(c => InParents<Rigidbody2D>(c) == null)) Pairs(active2D.Select(Of).ToList(), "OnTriggerEnter2D", now);
            touching = now;
        }

        /// <summary>A collider's world shape, worked out once a step: a box (radius below 0) or a circle.</summary>
        struct Shape
        {
            public Component collider;
            public Vector3 center, half;
            public float radius;
            public bool trigger, body, flat;
        }

        static Shape Of(Collider c)
        {
            BoxCollider box = (BoxCollider)c;
            return new Shape
            {
                collider = c, center = c.transform.TransformPoint(box.center), radius = -1, trigger = c.isTrigger,
                half = Abs(Vector3.Scale(c.transform.lossyScale, box.size)) / 2, body = InParents<Rigidbody>(c) != null,
            };
        }

        static Shape Of(Collider2D c)
        {
            Vector3 scale = Abs(c.transform.lossyScale);
            Shape shape = new Shape { collider = c, center = c.transform.TransformPoint(c.offset), radius = -1, trigger = c.isTrigger, body = InParents<Rigidbody2D>(c) != null, flat = true };
            if (c is CircleCollider2D circle) shape.radius = circle.radius * Math.Max(scale.x, scale.y);
            else shape.half = Vector3.Scale(scale, (Vector3)((BoxCollider2D)c).size) / 2;
            return shape;
        }

        /// <summary>Trigger enter for new overlaps between a collider with a Rigidbody and one without, at least one a trigger.</summary>
        static void Pairs(List<Shape> shapes, string message, HashSet<(Component, Component)> now)
        {
            // A pair where both colliders have a Rigidbody never gets a message here, although
            // Unity sends trigger messages for such a pair.
            foreach (Shape a in shapes.Where(s => s.body))
            {
                foreach (Shape b in shapes.Where(s => !s.body))
                {
                    if (!(a.trigger || b.trigger) || !Overlap(a, b)) continue;
                    now.Add((a.collider, b.collider));
                    if (touching.Contains((a.collider, b.collider))) continue;
                    Enter(a.collider, b.collider, message);
                    Enter(b.collider, a.collider, message);
                }
            }
        }

        static void Enter(Component self, Component other, string message)
        {
            if (self.destroyed || !self.gameObject.activeInHierarchy) return;
            Engine.SendToObject(self.gameObject, message, other);
        }

        static Vector3 Abs(Vector3 v) { return new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z)); }

        static bool Overlap(Shape a, Shape b)
        {
            if (a.radius < 0 && b.radius >= 0) return Overlap(b, a);
            float dx = a.center.x - b.center.x, dy = a.center.y - b.center.y;
            if (a.radius >= 0 && b.radius >= 0) return dx * dx + dy * dy <= (a.radius + b.radius) * (a.radius + b.radius);
            if (a.radius >= 0)
            {
                float ex = a.center.x - Mathf.Clamp(a.center.x, b.center.x - b.half.x, b.center.x + b.half.x);
                float ey = a.center.y - Mathf.Clamp(a.center.y, b.center.y - b.half.y, b.center.y + b.half.y);
                return ex * ex + ey * ey <= a.radius * a.radius;
            }
            // Boxes are compared as axis-aligned here, ignoring rotation, whereas Unity tests the
            // rotated shapes.
            return Math.Abs(dx) <= a.half.x + b.half.x && Math.Abs(dy) <= a.half.y + b.half.y && (a.flat || Math.Abs(a.center.z - b.center.z) <= a.half.z + b.half.z);
        }
    }
}
