// Stand-in for the Unity engine's physics: raycasts against axis-aligned boxes, rigidbodies and
// joints as plain values. Nothing is simulated; the host delivers collisions with SendMessage.
using System;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;

        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody body = t.GetComponent<Rigidbody>();
                    if (body) return body;
                }
                return null;
            }
        }
    }

    public class BoxCollider : Collider { }

    public class Rigidbody : Component
    {
        public float mass = 1f;
        public Vector3 appliedForce;

        /// <summary>
        /// The force is only added to appliedForce and nothing moves, whereas Unity applies it to
        /// the body's velocity in the physics step.
        /// </summary>
        public void AddForce(Vector3 force) => appliedForce += force;
    }

    public class Collision
    {
        public Vector3 relativeVelocity;
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float distance;
        public Collider collider;
        public Transform transform => collider ? collider.transform : null;
        public Rigidbody rigidbody => collider ? collider.attachedRigidbody : null;
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

        /// <summary>
        /// Each enabled collider is treated as an unrotated box centred on its object's position
        /// and sized by its local scale, whatever its kind, so this ignores rotation, parent scale
        /// and collider shape, which Unity's raycast respects.
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            Vector3 dir = direction.normalized;
            float best = maxDistance;
            foreach (GameObject go in Engine.objects.Where(g => g.activeInHierarchy && (layerMask & (1 << g.layer)) != 0))
            {
                foreach (Collider collider in go.components.OfType<Collider>().Where(c => c.enabled))
                {
                    Vector3 center = go.transform.position, scale = go.transform.localScale;
                    float near = float.NegativeInfinity, far = float.PositiveInfinity;
                    int axis = 0;
                    for (int i = 0; i < 3; i++)
                    {
                        float o = Get(origin, i) - Get(center, i), d = Get(dir, i), half = Math.Abs(Get(scale, i)) / 2;
                        if (Math.Abs(d) < 1e-8f)
                        {
                            if (Math.Abs(o) > half) far = float.NegativeInfinity;
                            continue;
                        }
                        float t1 = (-half - o) / d, t2 = (half - o) / d;
                        if (Math.Min(t1, t2) > near)
                        {
                            near = Math.Min(t1, t2);
                            axis = i;
                        }
                        far = Math.Min(far, Math.Max(t1, t2));
                    }
                    if (near < 0 || near > far || near > best) continue;
                    best = near;
                    var normal = new float[3];
                    normal[axis] = Get(dir, axis) > 0 ? -1 : 1;
                    hitInfo = new RaycastHit
                    {
                        point = origin + dir * near, normal = new Vector3(normal[0], normal[1], normal[2]), distance = near, collider = collider,
                    };
                }
            }
            return hitInfo.collider;
        }

        static float Get(Vector3 v, int i) => i == 0 ? v.x : i == 1 ? v.y : v.z;
    }

    public enum ConfigurableJointMotion { Locked, Limited, Free }

    public struct JointDrive
    {
        public float positionSpring;
        public float positionDamper;
        public float maximumForce;
    }

    public struct SoftJointLimit
    {
        public float limit;
    }

    public class ConfigurableJoint : Component
    {
        const ConfigurableJointMotion Free = ConfigurableJointMotion.Free;
        public Rigidbody connectedBody;
        public Vector3 anchor;
        public Vector3 connectedAnchor;
        public Quaternion targetRotation = Quaternion.identity;
        public ConfigurableJointMotion xMotion = Free, yMotion = Free, zMotion = Free;
        public ConfigurableJointMotion angularXMotion = Free, angularYMotion = Free, angularZMotion = Free;
        public SoftJointLimit lowAngularXLimit, highAngularXLimit, angularYLimit, angularZLimit;
        public JointDrive angularXDrive, angularYZDrive;
    }
}
