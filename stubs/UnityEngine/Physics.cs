// Stand-in for Unity's physics: box colliders that answer raycasts, rigidbodies that move by
// their velocity, and OnCollisionEnter when a rigidbody's sphere starts touching a box.
// There is no gravity, no force and no collision resolution.
using System;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;

        public virtual bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            return false;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = new Vector3(1, 1, 1);

        Vector3 ToLocal(Vector3 point) => Quaternion.Inverse(transform.rotation) * (point - transform.position) - center;
        Vector3 ToWorld(Vector3 point) => transform.position + transform.rotation * (point + center);

        public override bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            var origin = ToLocal(ray.origin);
            var direction = Quaternion.Inverse(transform.rotation) * ray.direction;
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            var axis = 0;
            for (var i = 0; i < 3; i++)
            {
                var half = size[i] / 2;
                if (MathF.Abs(direction[i]) < 1e-6f)
                {
                    if (MathF.Abs(origin[i]) > half) return false;
                    continue;
                }
                var t1 = (-half - origin[i]) / direction[i];
                var t2 = (half - origin[i]) / direction[i];
                if (MathF.Min(t1, t2) > near)
                {
                    near = MathF.Min(t1, t2);
                    axis = i;
                }
                far = MathF.Min(far, MathF.Max(t1, t2));
            }
            if (near < 0 || near > far || near > maxDistance) return false;
            var normal = Vector3.zero;
            normal[axis] = -MathF.Sign(direction[axis]);
            hitInfo = new RaycastHit
            {
                point = ray.origin + ray.direction * near,
                normal = transform.rotation * normal,
                distance = near,
                collider = this
            };
            return true;
        }

        /// <summary>Whether a sphere touches this box, with the closest point and the normal out of the box.</summary>
        internal bool Touches(Vector3 sphereCenter, float radius, out ContactPoint contact)
        {
            var local = ToLocal(sphereCenter);
            var closest = local;
            var deepest = float.PositiveInfinity;
            var normal = Vector3.zero;
            for (var i = 0; i < 3; i++)
            {
                var half = size[i] / 2;
                closest[i] = Math.Clamp(local[i], -half, half);
                if (half - MathF.Abs(local[i]) < deepest)
                {
                    deepest = half - MathF.Abs(local[i]);
                    normal = Vector3.zero;
                    normal[i] = local[i] < 0 ? -1 : 1;
                }
            }
            var outside = local - closest;
            if (outside.sqrMagnitude > 1e-12f) normal = outside.normalized;
            contact = new ContactPoint { point = ToWorld(closest), normal = transform.rotation * normal, otherCollider = this };
            return outside.sqrMagnitude <= radius * radius;
        }
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
    }

    public struct ContactPoint
    {
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public Collider otherCollider { get; internal set; }
    }

    public class Collision
    {
        public GameObject gameObject { get; internal set; }
        public ContactPoint[] contacts { get; internal set; }
    }
}
