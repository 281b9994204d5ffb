/*
 * Tests the game scripts by driving a Scene the way the example host does. xUnit builds a new
 * class instance for each test, so every test gets a freshly reset scene. Because the engine's
 * state is static, tests must not run in parallel. The tests cover the car's setup from its
 * preset, timed fishing, selling, getting in and out of the car, driving input, the dashboard, air
 * drag and Entity movement.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

// The engine's objects, input and game time are shared by the whole process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FishermanSimulator
{
    public class GameTests
    {
        private readonly Scene _scene = new Scene();

        /// <summary>
        /// The torques are listed in wheel index order, front pair first.
        /// </summary>
        private float[] MotorTorques => System.Array.ConvertAll(_scene.Wheels, wheel => wheel.motorTorque);

        /// <summary>
        /// This is the same sequence the F test shows putting the player in the car; Trigger
        /// releases F afterwards.
        /// </summary>
        private void EnterCar()
        {
            Input.PressKey(KeyCode.F);
            _scene.Trigger("Stay", "Car");
        }

        [Fact]
        public void CarSetupAppliesThePresetToWheelsAndBody()
        {
            CarPreset preset = _scene.Preset;
            foreach (WheelCollider wheel in _scene.Wheels)
            {
                Assert.Equal(new JointSpring { spring = preset.SuspensionSpring, damper = preset.SuspensionDamper, targetPosition = preset.SuspensionTargetPosition }, wheel.suspensionSpring);
                Assert.Equal(new WheelFrictionCurve { extremumSlip = 0.4f, extremumValue = 1f, asymptoteSlip = 0.8f, asymptoteValue = 0.5f, stiffness = 1f }, wheel.forwardFriction);
                Assert.Equal(new WheelFrictionCurve { extremumSlip = 0.2f, extremumValue = 1f, asymptoteSlip = 0.8f, asymptoteValue = 0.5f, stiffness = 1f }, wheel.sidewaysFriction);
                Assert.Equal((preset.SuspensionDistance, new Vector3(0f, preset.SuspensionDistance / 2, 0f)), (wheel.suspensionDistance, wheel.center));
                Assert.Equal((preset.ForceAppPointDistance, preset.WheelRadius), (wheel.forceAppPointDistance, wheel.radius));
            }
            Rigidbody body = _scene.Car.GetComponent<Rigidbody>();
            Assert.Equal((preset.Mass, preset.CentreOfMass), (body.mass, body.centerOfMass));
        }

        [Fact]
        public void FishingCatchesAFishEveryTenSecondsUntilThePlayerLeaves()
        {
            _scene.Trigger("Enter", "FishingZone");
            // 25 s is 1250 steps. Catches are expected at 10 s and 20 s, so there are two.
            _scene.Wait(25f);
            Assert.Equal(2, _scene.CatchAnimation.plays);

            _scene.Trigger("Exit", "FishingZone");
            // No further catch after leaving shows the fishing routine stopped rather than merely
            // pausing.
            _scene.Wait(20f);
            Assert.Equal(2, _scene.CatchAnimation.plays);
        }

        [Fact]
        public void SellingPaysTheListedPricesAndEmptiesTheInventory()
        {
            // The inventory is private, so it is reached by reflection and filled directly. The
            // list holds seven fish, with Sazan twice.
            object inventory = typeof(Player).GetField("_inventory", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(_scene.Player);
            var fishes = (List<Fish>)inventory.GetType().GetField("Fishes").GetValue(inventory);
            fishes.AddRange(new[] { Fish.Sazan, Fish.Som, Fish.Krasnoperka, Fish.Karas, Fish.Bichok, Fish.Gorchak, Fish.Sazan });

            _scene.Trigger("Enter", "SellZone");
            // The second sale finds an empty inventory and must add nothing, so the total stays at
            // 2700.
            _scene.Trigger("Enter", "SellZone");

            Assert.Equal(2700, _scene.Player.Money);
            Assert.Equal("2700", _scene.MoneyText.text);
            Assert.Empty(fishes);
        }

        [Fact]
        public void FEntersTheCarAndEscapeLeavesIt()
        {
            // Without F, staying in the car's zone only shows the hint.
            _scene.Trigger("Stay", "Car");
            Assert.Equal("Войти F", _scene.Hint.text);

            // Each key is pressed on a frame that runs no physics step and still held on the next.
            Input.PressKey(KeyCode.F);
            // EndFrame clears the just-pressed set, so the trigger sees F only as held.
            Input.EndFrame();
            _scene.Trigger("Stay", "Car");
            Assert.True(_scene.InCar);
            Assert.Equal(_scene.LandingPoint.position, _scene.Player.transform.position);
            Assert.False(_scene.Player.GetComponent<CapsuleCollider>().enabled);
            Assert.True(_scene.Player.GetComponent<Rigidbody>().isKinematic);

            _scene.Wait(0.02f);
            Assert.Equal("Выйти ESC", _scene.Hint.text);

            Input.PressKey(KeyCode.Escape);
            Input.EndFrame();
            // Escape, held for one step, takes the player out at the exit point and restores the
            // collider and physics.
            _scene.Wait(0.02f);
            Assert.Null(_scene.Player.transform.parent);
            Assert.Equal(_scene.ExitPoint.position, _scene.Player.transform.position);
            Assert.True(_scene.Player.GetComponent<CapsuleCollider>().enabled);
            Assert.False(_scene.Player.GetComponent<Rigidbody>().isKinematic);
            Assert.Equal("", _scene.Hint.text);
        }

        [Fact]
        public void DrivingFollowsTheAxesWithinTheTorqueBounds()
        {
            EnterCar();
            Input.SetAxis("Vertical", 1f);
            Input.SetAxis("Horizontal", -0.5f);
            Input.SetAxis("Jump", 1f);
            _scene.Wait(0.02f);
            // Each wheel gets the torque before its own step: the first 0, then the lower bound
            // 200 and a step of TorqueUpCof on each.
            Assert.Equal(new[] { 0f, 200f, 205f, 210f }, MotorTorques);
            // Horizontal -0.5 turns only the front wheels 0 and 1.
            Assert.Equal(new[] { -20f, -20f, 0f, 0f }, System.Array.ConvertAll(_scene.Wheels, wheel => wheel.steerAngle));
            // Jump at 1 puts the preset's BrakePower of 3000 on every wheel.
            Assert.All(_scene.Wheels, wheel => Assert.Equal(3000f, wheel.brakeTorque));
            for (int i = 0; i < 4; i++)
            {
                Assert.Equal(_scene.Wheels[i].transform.position, _scene.WheelMeshes[i].position);
            }

            foreach (WheelCollider wheel in _scene.Wheels)
            {
                // Every wheel is set to the preset's forward slip limit, so the next step sees
                // full slip.
                wheel.groundHit = new WheelHit { forwardSlip = _scene.Preset.ForwardSlipLimit };
            }
            _scene.Wait(0.02f);
            Assert.Equal(new[] { 215f, 207.5f, 200f, 200f }, MotorTorques);

            _scene.Roll(200f);
            _scene.Wait(0.02f);
            // After a roll at 200 km/h, one step is expected to cap the speed at 120 / 3.6 =
            // 33.333 m/s, checked to three decimals.
            Assert.Equal(_scene.Preset.MaxSpeed / 3.6f, _scene.Car.GetComponent<Rigidbody>().velocity.magnitude, 3);

            // Reverse mirrors the forward bounds, and the down force presses the moving car down.
            Input.SetAxis("Vertical", -1f);
            foreach (WheelCollider wheel in _scene.Wheels)
            {
                // An empty WheelHit means zero slip again.
                wheel.groundHit = new WheelHit();
            }
            _scene.Wait(0.02f);
            Assert.Equal(new[] { 200f, -200f, -205f, -210f }, MotorTorques);
            Assert.True(_scene.Car.GetComponent<Rigidbody>().velocity.y < 0f);
        }

        [Fact]
        public void TheDashboardShowsTheSpeed()
        {
            EnterCar();
            _scene.Roll(60f);
            _scene.Wait(0.02f);
            // At 60 km/h the arrow is expected at -90 degrees and the text at "60 km/h".
            Assert.Equal(-90f, _scene.Arrow.localEulerAngles.z, 2);
            Assert.Equal("60 km/h", _scene.SpeedText.text);
        }

        [Theory]
        [InlineData(0.5f)]
        [InlineData(50f)]
        public void AirResistanceFollowsTheFormula(float kmh)
        {
            Rigidbody body = _scene.Car.GetComponent<Rigidbody>();
            _scene.Roll(kmh);
            // The first Move changes the velocity, so the speed is read after it and matches the
            // velocity the second Move starts from.
            _scene.Car.Move(0f, 0f, 0f);
            float speed = 3.6f * body.velocity.magnitude;
            float before = body.velocity.z;
            _scene.Car.Move(0f, 0f, 0f);

            CarPreset preset = _scene.Preset;
            // Drag is -Cd·A·1.2·v²/2 times the sign, with 1.2 as the air density and v in km/h as
            // computed above. Clamp gives the sign for speeds of 1 or more, but it scales 0.5 km/h
            // by 0.5, which is why that case is tested.
            double drag = -preset.DragCof * preset.FrontArea * 1.2 * speed * speed / 2 * System.Math.Clamp(speed, -1, 1);
            // One Move is expected to change the velocity by drag / mass × 0.02 s, and the ratio
            // must be 1 within 0.01.
            Assert.Equal(1, (body.velocity.z - before) / (drag / preset.Mass * Time.fixedDeltaTime), 0.01);
        }

        /// <summary>
        /// An Entity for this test alone, whose offset is doubled before it is applied.
        /// </summary>
        private class Doubled : Entity
        {
            public override Transform Transform { get; } = new GameObject("Entity").transform;

            protected override Vector3 AffectOffset(Vector3 offset) => offset * 2;
        }

        [Fact]
        public void EntityMovesByTheAffectedOffset()
        {
            Doubled entity = new Doubled();
            entity.Transform.position = new Vector3(1f, 0f, 0f);
            entity.Move(new Vector3(1f, 2f, 3f));
            // (1, 0, 0) plus the doubled offset (2, 4, 6) gives (3, 4, 6).
            Assert.Equal(new Vector3(3f, 4f, 6f), entity.Transform.position);
        }
    }
}
