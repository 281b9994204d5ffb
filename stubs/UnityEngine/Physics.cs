// Stand-in for the Unity engine's physics, not the engine: nothing is simulated. Colliders keep
// what is set on them, and a force changes a body's velocity over one fixed step.
namespace UnityEngine
{
    public class Collider : Behaviour
    {
    }

    public class CapsuleCollider : Collider
    {
    }

    public class Rigidbody : Component
    {
        public float mass { get; set; } = 1f;
        public Vector3 centerOfMass { get; set; }
        public Vector3 velocity { get; set; }
        public bool isKinematic { get; set; }

        /// <summary>
        /// Velocity changes by force / mass over one fixed step; the stand-in never turns a body,
        /// so its own axes are the world's.
        /// </summary>
        public void AddRelativeForce(Vector3 force)
        {
            velocity += force / mass * Time.fixedDeltaTime;
        }
    }

    public class WheelCollider : Collider
    {
        public JointSpring suspensionSpring { get; set; }
        public WheelFrictionCurve forwardFriction { get; set; }
        public WheelFrictionCurve sidewaysFriction { get; set; }
        public float suspensionDistance { get; set; }
        public Vector3 center { get; set; }
        public float forceAppPointDistance { get; set; }
        public float radius { get; set; }
        public float motorTorque { get; set; }
        public float steerAngle { get; set; }
        public float brakeTorque { get; set; }

        /// <summary>
        /// Stand-in only: the ground contact the host gives the wheel.
        /// </summary>
        public WheelHit groundHit { get; set; }

        public bool GetGroundHit(out WheelHit hit)
        {
            hit = groundHit;
            return true;
        }

        public void GetWorldPose(out Vector3 pos, out Quaternion quat)
        {
            pos = transform.position;
            quat = transform.rotation;
        }
    }

    public struct JointSpring
    {
        public float spring;
        public float damper;
        public float targetPosition;
    }

    public struct WheelFrictionCurve
    {
        public float extremumSlip;
        public float extremumValue;
        public float asymptoteSlip;
        public float asymptoteValue;
        public float stiffness;
    }

    public struct WheelHit
    {
        public float forwardSlip;
    }
}
