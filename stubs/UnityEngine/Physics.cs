// Stands in for the engine's physics: a Rigidbody integrates its velocity and angular velocity once
// a frame after FixedUpdate (no gravity, no friction). Every collider is a box of its size, centred
// on its object and lined up with the world's axes (the mesh collider is with Animation); a body is a
// point. A body moving into a trigger box gets OnTriggerEnter; one moving into a solid box stops
// against it and gets OnCollisionEnter, once while it keeps touching it. Ray and sphere casts hit
// the nearest box on the ray within the layer mask.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        /// <summary>Radians per second.</summary>
        public Vector3 angularVelocity { get; set; }
        public bool isKinematic { get; set; }
        // The boxes that the last step touched, so that each contact is reported once.
        List<Collider> m_touching = new List<Collider>();

        public void Sleep()
        {
            velocity = Vector3.zero;
            angularVelocity = Vector3.zero;
        }

        /// <summary>The physics step: each non-kinematic body on an active object moves by its velocities.</summary>
        internal static void Simulate()
        {
            float dt = Time.fixedDeltaTime;
            foreach (Object o in Engine.FindAll(typeof(Rigidbody)))
            {
                Rigidbody body = (Rigidbody)o;
                if (body.isKinematic || dt <= 0f)
                    continue;
                body.Move(body.velocity * dt);
                Transform t = body.transform;
                Vector3 w = body.angularVelocity;
                if (w != Vector3.zero)
                    t.rotation = Quaternion.AngleAxis(w.magnitude * dt * Mathf.Rad2Deg, w.normalized) * t.rotation;
            }
        }

        // Moves the body by the step, up to the first solid box on the way (stopped just before it),
        // through the trigger boxes before that, and reports the contacts that are new. A body at
        // rest keeps its contacts.
        void Move(Vector3 step)
        {
            if (step == Vector3.zero)
                return;
            Vector3 from = transform.position;
            List<KeyValuePair<Collider, float>> hits = new List<KeyValuePair<Collider, float>>();
            Collider solid = null;
            float stop = 1f;
            foreach (Collider box in Collider.Live(-1))
            {
                float at;
                if (box.transform.IsChildOf(transform) || !box.Cast(from, step, 1f, 0f, out at, out _))
                    continue;
                hits.Add(new KeyValuePair<Collider, float>(box, at));
                if (!box.isTrigger && (solid == null || at < stop))
                {
                    solid = box;
                    stop = at;
                }
            }
            Vector3 velocityBefore = velocity;
            if (solid != null)
            {
                transform.position = from + step * Mathf.Max(0f, stop - 0.001f / step.magnitude);
                velocity = Vector3.zero;
            }
            else
            {
                transform.position = from + step;
            }
            List<Collider> before = m_touching;
            m_touching = hits.Where(hit => hit.Key == solid || hit.Key.isTrigger && hit.Value <= stop).Select(hit => hit.Key).ToList();
            foreach (Collider box in m_touching.Except(before))
            {
                if (box.isTrigger)
                {
                    gameObject.SendMessage("OnTriggerEnter", box, SendMessageOptions.DontRequireReceiver);
                }
                else
                {
                    Rigidbody other = box.GetComponent<Rigidbody>();
                    gameObject.SendMessage("OnCollisionEnter", new Collision { collider = box, relativeVelocity = velocityBefore - (other != null ? other.velocity : Vector3.zero) },
                        SendMessageOptions.DontRequireReceiver);
                }
            }
        }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        /// <summary>The box's size, centred on the object; set where the scene places it (none: nothing hits it).</summary>
        public Vector3 size { get; set; }

        // The enabled colliders of the active objects on the layers of the mask.
        internal static IEnumerable<Collider> Live(int layerMask)
        {
            foreach (Object o in Engine.FindAll(typeof(Collider)))
            {
                Collider box = (Collider)o;
                if (box.enabled && (layerMask & (1 << box.gameObject.layer)) != 0)
                    yield return box;
            }
        }

        /// <summary>
        /// Where a point moving from origin along direction (up to max times it) enters the box grown
        /// by radius: at is that share of direction (0 when the point starts inside), normal the face's.
        /// A point that only slides along a face, or starts on one moving out, does not enter.
        /// </summary>
        internal bool Cast(Vector3 origin, Vector3 direction, float max, float radius, out float at, out Vector3 normal)
        {
            Vector3 minCorner = transform.position - size * 0.5f - Vector3.one * radius;
            Vector3 maxCorner = transform.position + size * 0.5f + Vector3.one * radius;
            float exit = max;
            at = 0f;
            normal = Vector3.zero;
            for (int axis = 0; axis < 3; axis++)
            {
                if (Mathf.Abs(direction[axis]) < 1e-6f)
                {
                    if (origin[axis] <= minCorner[axis] || origin[axis] >= maxCorner[axis])
                        return false;
                    continue;
                }
                float near = ((direction[axis] > 0f ? minCorner[axis] : maxCorner[axis]) - origin[axis]) / direction[axis];
                float far = ((direction[axis] > 0f ? maxCorner[axis] : minCorner[axis]) - origin[axis]) / direction[axis];
                if (near > at)
                {
                    at = near;
                    normal = Vector3.zero;
                    normal[axis] = -Mathf.Sign(direction[axis]);
                }
                exit = Mathf.Min(exit, far);
            }
            return at < exit;
        }
    }

    /// <summary>What the engine hands OnCollisionEnter.</summary>
    public class Collision
    {
        public Vector3 relativeVelocity { get; set; }
        public Collider collider { get; set; }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
    }

    public static class Physics
    {
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return SphereCast(origin, 0f, direction, out hitInfo, maxDistance, layerMask);
        }

        /// <summary>The nearest box on the ray within the layer mask; a box that the cast starts in is not hit.</summary>
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            direction = direction.normalized;
            foreach (Collider box in Collider.Live(layerMask))
            {
                float at;
                Vector3 normal;
                if (box.Cast(origin, direction, maxDistance, radius, out at, out normal) && at > 0f && (hitInfo.collider == null || at < hitInfo.distance))
                    hitInfo = new RaycastHit { point = origin + direction * at, normal = normal, distance = at, collider = box };
            }
            return hitInfo.collider != null;
        }
    }
}
