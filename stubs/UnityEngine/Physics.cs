// Stands in for the engine's physics: a Rigidbody integrates its velocity and angular velocity once
// a frame after FixedUpdate (no gravity, no collisions); colliders keep their values (the mesh
// collider is with Animation); ray and sphere casts hit nothing.
namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        /// <summary>Radians per second.</summary>
        public Vector3 angularVelocity { get; set; }
        public bool isKinematic { get; set; }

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
                Transform t = body.transform;
                t.position += body.velocity * dt;
                Vector3 w = body.angularVelocity;
                if (w != Vector3.zero)
                    t.rotation = Quaternion.AngleAxis(w.magnitude * dt * Mathf.Rad2Deg, w.normalized) * t.rotation;
            }
        }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }

    /// <summary>What the engine hands OnCollisionEnter; the stand-in raises no collisions itself.</summary>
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
            hitInfo = new RaycastHit();
            return false;
        }

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            return false;
        }
    }
}
