// Engine stand-in: a plain replacement for UnityEngine's physics (ray tests against live colliders; no simulation). No part of the game.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Ray
    {
        public Vector3 origin { get; set; }
        public Vector3 direction { get; set; }

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }

        public Vector3 GetPoint(float distance) => origin + direction * distance;
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform => collider?.transform;
    }

    public abstract class Collider : Component
    {
        public bool enabled { get; set; } = true;

        // Distance along the ray to the first crossing of this collider's surface, or null.
        internal abstract float? Intersect(Ray ray);
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        internal override float? Intersect(Ray ray)
        {
            Vector3 s = transform.lossyScale;
            float r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
            Vector3 offset = ray.origin - transform.TransformPoint(center);
            float b = Vector3.Dot(offset, ray.direction), c = offset.sqrMagnitude - r * r;
            float disc = b * b - c;
            if (disc < 0) return null;
            float root = Mathf.Sqrt(disc);
            // An origin inside the sphere makes the entry root negative, so the exit distance is
            // returned as a hit, whereas Unity's raycasts miss a collider they start inside.
            float t = -b - root >= 0 ? -b - root : -b + root;
            return t >= 0 ? t : null;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        // Slab test in the box's own space, where the ray's parameter is still the world distance.
        internal override float? Intersect(Ray ray)
        {
            Vector3 o = transform.InverseTransformPoint(ray.origin) - center;
            Vector3 d = transform.InverseTransformPoint(ray.origin + ray.direction) - center - o;
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z }, half = { size.x / 2, size.y / 2, size.z / 2 };
            for (int i = 0; i < 3; i++)
            {
                if (ds[i] == 0)
                {
                    if (os[i] < -half[i] || os[i] > half[i]) return null;
                    continue;
                }
                float t1 = (-half[i] - os[i]) / ds[i], t2 = (half[i] - os[i]) / ds[i];
                near = Mathf.Max(near, Mathf.Min(t1, t2));
                far = Mathf.Min(far, Mathf.Max(t1, t2));
            }
            if (near > far || far < 0) return null;
            // An origin inside the box likewise yields the exit distance as a hit, where Unity
            // would report none.
            return near >= 0 ? near : far;
        }
    }

    public enum ForceMode
    {
        VelocityChange = 2,
    }

    public class Rigidbody : Component
    {
        private Vector3 angular;

        public Vector3 velocity { get; set; }
        public float maxAngularVelocity { get; set; } = 7f;

        // Unity keeps the spin within maxAngularVelocity.
        public Vector3 angularVelocity
        {
            get => angular;
            set => angular = value.magnitude > maxAngularVelocity ? value.normalized * maxAngularVelocity : value;
        }

        public Vector3 position => transform.position;

        public void AddTorque(Vector3 torque, ForceMode mode)
        {
            angularVelocity += torque; // VelocityChange: the torque is the change in spin itself.
        }

        /// <summary>
        /// This moves the transform at once, whereas Unity applies the move in the next physics
        /// step.
        /// </summary>
        public void MovePosition(Vector3 position) => transform.position = position;
        public void MoveRotation(Quaternion rotation) => transform.rotation = rotation;
    }

    public static class Physics
    {
        // Every active, enabled collider the ray crosses within maxDistance (in no set order, as in Unity).
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (Collider c in Engine.FindObjectsOfType<Collider>())
            {
                if (!c || !c.enabled) continue;
                float? t = c.Intersect(ray);
                if (t.HasValue && t.Value <= maxDistance)
                    hits.Add(new RaycastHit { collider = c, point = ray.GetPoint(t.Value), distance = t.Value });
            }
            return hits.ToArray();
        }
    }
}
