/*
 * Holds one car's tuning as an editor-created asset, which Car reads once in OnEnable: rigidbody
 * mass and centre of mass, speed and torque limits, steering angle, suspension spring and friction
 * curves applied to every wheel, and drag and downforce factors. Edits after enabling reach a car
 * only when it is enabled again.
 */
using UnityEngine;

namespace FishermanSimulator
{
    public enum DriveOfCar
    {
        Rear, // Задний привод
        Full, // Полный привод
        Front // Передний привод
    };

    [CreateAssetMenu(fileName = "Settings", menuName = "Car/Settings")]
    public class CarPreset : ScriptableObject
    {
        [Header("Car dinamics")]
        [Tooltip("The weight of the car without wheels")]
        public float Mass;
        public Vector3 CentreOfMass;
        /// <summary>
        /// In Car's speed unit, km/h by default; also the speed that puts the tachometer arrow at
        /// 180 degrees.
        /// </summary>
        public float MaxSpeed;
        [Range(0f, 1f)] public float BackTorqueCof = 0.6f;
        public float BrakePower;
        /// <summary>
        /// Torque change per AdjustTorque call at full input.
        /// </summary>
        [Range(1f, 20f)] public float TorqueUpCof = 5f;
        public float MaxTorque;
        public DriveOfCar DriveTypeOfCar;
        /// <summary>
        /// Scales downforce, which grows with the square of speed.
        /// </summary>
        public float UpForceCof;

        [Header("Wheels settings")]
        public float WheelRadius = 0.15f;
        public float AngleRotationOfWheels = 40f;
        /// <summary>
        /// Forward slip at or above this makes Car lower torque instead of raising it.
        /// </summary>
        public float ForwardSlipLimit = 0.3f;
        public float SidewaysSlipLimit = 0.3f;
        public float TraileTrackWidth = 0.15f;

        [Header("Suspension settings")]
        public float SuspensionDistance = 0.3f;
        public float ForceAppPointDistance = 0.1f;
        [Space]
        public float SuspensionSpring = 70000;
        public float SuspensionDamper = 4500;
        public float SuspensionTargetPosition = 0.5f;
        [Space]
        public float ForwardExtremumSlip = 0.4f;
        public float ForwardExtremumValue = 1;
        public float ForwardAsymptoteSlip = 0.8f;
        public float ForwardAsymptoteValue = 0.5f;
        public float ForwardStiffness = 1;
        [Space]
        public float SidewaysExtremumSlip = 0.2f;
        public float SidewaysExtremumValue = 1;
        public float SidewaysAsymptoteSlip = 0.8f;
        public float SidewaysAsymptoteValue = 0.5f;
        public float SidewaysStiffness = 1;
        [Header("Car physics")]
        public float DragCof = 0.3f;
        public float FrontArea = 2f;
    }
}
