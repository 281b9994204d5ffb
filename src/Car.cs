/*
 * Drives a wheel-collider vehicle from per-step input and shows its speed on a dashboard. On
 * enable it copies suspension, friction and wheel size from a CarPreset into every child
 * WheelCollider, sets the rigidbody's mass and centre of mass, and caches the tuning values. An
 * outside caller invokes Move each physics step: it applies the torque left from the previous
 * call, adjusts torque from wheel slip, sets steering and brakes, adds downforce and drag, then
 * measures and caps speed and updates the tachometer. FixedUpdate only moves the wheel meshes onto
 * the colliders. Enter and Exit place the scene's Player in or out of the car.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FishermanSimulator
{
    [RequireComponent(typeof(Rigidbody))]
    public class Car : MonoBehaviour
    {
        /// <summary>
        /// Wheel meshes, matched by index to the WheelColliders found among the children, so their
        /// order and count must line up.
        /// </summary>
        [SerializeField] private Transform[] _wheelsMesh;
        [SerializeField] private CarPreset _settings;
        [SerializeField] private Transform _landingPoint;
        [SerializeField] private Transform _exitPoint;
        [SerializeField] private Transform _tachometerArrow;
        [SerializeField] private Text _speedText;

        private WheelCollider[] _wheels;
        private Rigidbody _carRigidbody;
        private float _maxSpeed;
        private float _maxTorque;
        private float _backTorqueCof;
        private float _torqueUpCof;
        private float _brakePower;
        private float _maxWheelAngle;
        private float _slipLimit;
        private float _dragCof;
        private float _upForceCof;
        private float _frontArea;
        /// <summary>
        /// Found in the scene on enable; Enter and Exit move and reparent it.
        /// </summary>
        private Player _player;
        private float _positionOfArrowOnTachometer;
        private float _speedValue;
        private float _angleValue;
        private float _brakeValue;
        /// <summary>
        /// Unit for _currentSpeed, MaxSpeed and the speed text; SpeedLimit handles only "km/h" and
        /// "mph", and any other value leaves _currentSpeed unchanged.
        /// </summary>
        private string _speedType = "km/h";
        /// <summary>
        /// Set only in SpeedLimit, which runs after the forces are added, so downforce and drag in
        /// a step use the previous step's speed.
        /// </summary>
        private float _currentSpeed;
        /// <summary>
        /// Kept across calls; each wheel receives the value as it stands before its own
        /// AdjustTorque call.
        /// </summary>
        private float _currentTorque;

        private void OnEnable()
        {
            // Move addresses indices 0 to 3 directly, so at least four wheels are needed, with 0
            // and 1 the steered ones.
            _wheels = GetComponentsInChildren<WheelCollider>();
            _carRigidbody = GetComponent<Rigidbody>();

            for (int i = 0; i < _wheels.Length; i++)
            {
                JointSpring newSpring = new JointSpring()
                {
                    spring = _settings.SuspensionSpring,
                    damper = _settings.SuspensionDamper,
                    targetPosition = _settings.SuspensionTargetPosition
                };
                _wheels[i].suspensionSpring = newSpring;

                WheelFrictionCurve newForwardCurve = new WheelFrictionCurve()
                {
                    extremumSlip = _settings.ForwardExtremumSlip,
                    extremumValue = _settings.ForwardExtremumValue,
                    asymptoteSlip = _settings.ForwardAsymptoteSlip,
                    asymptoteValue = _settings.ForwardAsymptoteValue,
                    stiffness = _settings.ForwardStiffness
                };
                _wheels[i].forwardFriction = newForwardCurve;

                WheelFrictionCurve newSidewaysCurve = new WheelFrictionCurve()
                {
                    extremumSlip = _settings.SidewaysExtremumSlip,
                    extremumValue = _settings.SidewaysExtremumValue,
                    asymptoteSlip = _settings.SidewaysAsymptoteSlip,
                    asymptoteValue = _settings.SidewaysAsymptoteValue,
                    stiffness = _settings.SidewaysStiffness,
                };
                _wheels[i].sidewaysFriction = newSidewaysCurve;

                _wheels[i].suspensionDistance = _settings.SuspensionDistance;
                _wheels[i].center = new Vector3(0f, _settings.SuspensionDistance / 2, 0f);
                _wheels[i].forceAppPointDistance = _settings.ForceAppPointDistance;
                _wheels[i].radius = _settings.WheelRadius;
            }

            _carRigidbody.mass = _settings.Mass;
            _carRigidbody.centerOfMass = _settings.CentreOfMass;

            _maxSpeed = _settings.MaxSpeed;
            _maxTorque = _settings.MaxTorque;
            _backTorqueCof = _settings.BackTorqueCof;
            _torqueUpCof = _settings.TorqueUpCof;
            _brakePower = _settings.BrakePower;
            _maxWheelAngle = _settings.AngleRotationOfWheels;
            _slipLimit = _settings.ForwardSlipLimit;
            _dragCof = _settings.DragCof;
            _upForceCof = _settings.UpForceCof;
            _frontArea = _settings.FrontArea;

            _player = FindObjectOfType<Player>();
        }

        private void FixedUpdate()
        {
            // Runs every physics step whether or not Move is called, so meshes follow the
            // colliders even with nobody driving.
            SyncVisual();
        }

        public void Move(float speedValue, float angleValue, float brakeValue)
        {
            _speedValue = speedValue;
            _angleValue = angleValue;
            _brakeValue = brakeValue;

            // Torque is adjusted once per wheel from that wheel's forward slip, so later wheels
            // get a value already changed by earlier ones in the same call.
            for (int i = 0; i < _wheels.Length; i++)
            {
                _wheels[i].motorTorque = _currentTorque;

                _wheels[i].GetGroundHit(out WheelHit hit);
                AdjustTorque(hit.forwardSlip);
            }

            // Steering input times the preset angle, e.g. 0.5 × 40 = 20 degrees.
            _wheels[0].steerAngle = _angleValue * _maxWheelAngle;
            _wheels[1].steerAngle = _angleValue * _maxWheelAngle;

            _wheels[0].brakeTorque = _brakeValue * _brakePower;
            _wheels[1].brakeTorque = _brakeValue * _brakePower;
            _wheels[2].brakeTorque = _brakeValue * _brakePower;
            _wheels[3].brakeTorque = _brakeValue * _brakePower;

            AddDownForce();
            AddAirResistance();

            // Sets _currentSpeed for the dashboard below and for the next call's downforce and
            // drag.
            SpeedLimit();
            AdjustDashboard();
        }

        private void AddDownForce()
        {
            // Speed here is in display units, not m/s. With UpForceCof 1, FrontArea 2 and speed
            // 100: 1 × 2 × 10000 × 1.2 / 2 = 12000 along the car's local down.
            _carRigidbody.AddRelativeForce(Vector3.down * _upForceCof * _frontArea * (Mathf.Pow(_currentSpeed, 2) * 1.2f) / 2);
        }

        private void AddAirResistance()
        {
            // _currentSpeed is a magnitude and never negative, so the clamp gives 0..1 and fades
            // the force out below speed 1. DragCof 0.3, FrontArea 2, speed 50: 0.3 × 2 × 2500 ×
            // 1.2 / 2 = 900, applied as -900 on local z.
            float airResistance = -(_dragCof * _frontArea * (Mathf.Pow(_currentSpeed, 2) * 1.2f) / 2) * Mathf.Clamp(_currentSpeed, -1, 1);
            _carRigidbody.AddRelativeForce(new Vector3(0f, 0f, airResistance));
        }

        private void SpeedLimit()
        {
            switch (_speedType)
            {
                case "km/h":
                    _currentSpeed = 3.6f * _carRigidbody.velocity.magnitude;
                    // 3.6 converts m/s to km/h. With MaxSpeed 120 and velocity 40 m/s (144 km/h),
                    // velocity is rescaled to 33.3 m/s keeping direction, while _currentSpeed
                    // still reads 144 this step.
                    if (_currentSpeed > _maxSpeed) _carRigidbody.velocity = _carRigidbody.velocity.normalized * (_maxSpeed / 3.6f);
                    break;

                case "mph":
                    // 2.2369363 converts m/s to mph.
                    _currentSpeed = 2.2369363f * _carRigidbody.velocity.magnitude;
                    if (_currentSpeed > _maxSpeed) _carRigidbody.velocity = _carRigidbody.velocity.normalized * (_maxSpeed / 2.2369363f);
                    break;
            }
        }

        private void SyncVisual()
        {
            for (int i = 0; i < _wheels.Length; i++)
            {
                _wheels[i].GetWorldPose(out Vector3 pos, out Quaternion quat);
                _wheelsMesh[i].position = pos;
                _wheelsMesh[i].rotation = quat;
            }
        }

        private void AdjustTorque(float forwardSlip)
        {
            // Slip at or above the limit lowers torque by 1.5 × TorqueUpCof × input, unless torque
            // is already exactly 0; otherwise it rises by TorqueUpCof × input. Input 1,
            // TorqueUpCof 5: +5 without slip, -7.5 with it.
            _currentTorque += forwardSlip >= _slipLimit && _currentTorque != 0f ? -_torqueUpCof * _speedValue * 1.5f : _torqueUpCof * _speedValue;

            // Bounds scale with input: at input 0.5 and MaxTorque 1000, torque stays within
            // 100..500, and at input -0.5 within -500..-100.
            _currentTorque = Mathf.Clamp(_currentTorque, Mathf.Min(200f * _speedValue, _maxTorque * _speedValue), Mathf.Max(200f * _speedValue, _maxTorque * _speedValue));

            // Only reached when 200 × |input| exceeds MaxTorque, since the clamp otherwise keeps
            // the magnitude within MaxTorque.
            _currentTorque = Mathf.Abs(_currentTorque) > _maxTorque ? _maxTorque * _speedValue : _currentTorque;
            // Scales the stored value, so each call compounds it: input 0.5 turns 302.5 into
            // 151.25, while input 1 leaves it and input 0 zeroes it.
            _currentTorque = _currentTorque * Mathf.Abs(_speedValue);
        }

        private void AdjustDashboard()
        {
            // 0 degrees at rest and 180 at _maxSpeed; a negative angle about z turns the arrow
            // clockwise.
            _positionOfArrowOnTachometer = _currentSpeed / _maxSpeed * 180f;
            _tachometerArrow.localEulerAngles = new Vector3(0f, 0f, -_positionOfArrowOnTachometer);
            // Shows the floored speed, e.g. 87.9 becomes "87 km/h".
            _speedText.text = Speed() + " " + _speedType;
        }

        public void Enter()
        {
            _player.transform.position = _landingPoint.position;
            _player.transform.rotation = _landingPoint.rotation;
            // Parenting makes the player ride along with the car's transform.
            _player.transform.parent = transform;
        }

        public void Exit()
        {
            _player.transform.position = _exitPoint.position;
            _player.transform.rotation = _exitPoint.rotation;
            // Unparents at the exit point so the player no longer follows the car.
            _player.transform.parent = null;
        }

        public int Speed()
        {
            return Mathf.FloorToInt(_currentSpeed);
        }
    }
}
