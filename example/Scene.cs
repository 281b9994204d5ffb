/*
 * Builds a player, a car with body, collider and four wheels, two zone colliders and a UI entirely
 * in code. It then fills their private serialized fields by reflection and sends the car OnEnable
 * and the player Start. Afterwards the host drives the scene through Trigger, Roll and Wait, and
 * State reports it. Objects, coroutines, input and game time are process-wide statics, so building
 * a Scene resets them, and only the latest Scene is meaningful.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace FishermanSimulator
{
    /// <summary>
    /// Does the engine's part: builds the scene in code, sets the serialized fields as Unity's
    /// loader does, sends the Unity messages and feeds keys and time.
    /// </summary>
    class Scene
    {
        public readonly Player Player;
        public readonly Car Car;
        /// <summary>
        /// With these numbers a top speed of 120 km/h is 33.33 m/s.
        /// </summary>
        public readonly CarPreset Preset = new CarPreset { Mass = 1200f, MaxSpeed = 120f, BrakePower = 3000f, MaxTorque = 1000f, UpForceCof = 1f };
        public readonly WheelCollider[] Wheels = new WheelCollider[4];
        public readonly Transform[] WheelMeshes = new Transform[4];
        public readonly Transform LandingPoint = Make<Transform>("LandingPoint", new Vector3(-0.4f, 0.8f, 0.2f));
        public readonly Transform ExitPoint = Make<Transform>("ExitPoint", new Vector3(-2f, 0f, 0.2f));
        public readonly Transform Arrow = Make<Transform>("TachometerArrow", new Vector3());
        public readonly Text SpeedText = Make<Text>("SpeedText", new Vector3());
        public readonly Text MoneyText = Make<Text>("MoneyText", new Vector3());
        public readonly Text Hint = Make<Text>("Hint", new Vector3());
        public readonly Animation CatchAnimation = Make<Animation>("CatchFishAnimation", new Vector3());

        /// <summary>
        /// Keyed by the zone words a command uses; "Car" maps to the car's own collider, which
        /// carries the car object's tag.
        /// </summary>
        private readonly Dictionary<string, Collider> _zones = new Dictionary<string, Collider>();

        public Scene()
        {
            // FindObjectOfType returns the first live object created, so a previous scene's
            // objects would otherwise be found first, and its coroutines would keep resuming on
            // every Time.Advance.
            Object.DestroyAll();
            // Axes otherwise keep the values an earlier scene or test set.
            Input.ResetInputAxes();

            Player = Make<Player>("Player", new Vector3());
            // Trigger checks this collider's enabled flag, and the tests check the body's
            // isKinematic, so both must exist on the player.
            Player.gameObject.AddComponent<CapsuleCollider>();
            Player.gameObject.AddComponent<Rigidbody>();

            GameObject car = new GameObject("Car") { tag = "Car" };
            car.AddComponent<Rigidbody>();
            Car = car.AddComponent<Car>();
            _zones["Car"] = car.AddComponent<Collider>();
            for (int i = 0; i < Wheels.Length; i++)
            {
                // Front wheels first, as Car steers indices 0 and 1.
                Wheels[i] = Make<WheelCollider>("Wheel" + i, new Vector3(i % 2 == 0 ? -0.8f : 0.8f, 0.3f, i < 2 ? 1.3f : -1.3f));
                // Parenting makes GetComponentsInChildren on the car return the wheels in index
                // order, after the car's own components. Wheel 0 sits at (-0.8, 0.3, 1.3) and
                // wheel 3 at (0.8, 0.3, -1.3).
                Wheels[i].transform.parent = car.transform;
                // The meshes are separate objects, not children, so nothing finds them except the
                // _wheelsMesh field set below.
                WheelMeshes[i] = Make<Transform>("WheelMesh" + i, new Vector3());
            }

            foreach (string zone in new[] { "SellZone", "FishingZone" })
            {
                _zones[zone] = Make<Collider>(zone, new Vector3());
                _zones[zone].tag = zone;
            }

            // Each field name must match a non-public instance field exactly; otherwise GetField
            // returns null and Set throws.
            UI ui = Make<UI>("UI", new Vector3());
            Set(ui, "_player", Player);
            Set(ui, "_moneyText", MoneyText);
            Set(ui, "_catchFishAnimation", CatchAnimation);
            Set(Player, "_ui", ui);
            Set(Player, "_hint", Hint);
            Set(Player, "_car", Car);
            Set(Car, "_wheelsMesh", WheelMeshes);
            Set(Car, "_settings", Preset);
            Set(Car, "_landingPoint", LandingPoint);
            Set(Car, "_exitPoint", ExitPoint);
            Set(Car, "_tachometerArrow", Arrow);
            Set(Car, "_speedText", SpeedText);

            // These messages are sent only after every field is set, as Unity does before OnEnable
            // and Start.
            Send(Car, "OnEnable");
            Send(Player, "Start");
        }

        public bool InCar => Player.transform.parent == Car.transform;

        /// <summary>
        /// OnTriggerEnter, OnTriggerStay or OnTriggerExit with a zone's collider; a disabled
        /// collider gets none.
        /// </summary>
        public void Trigger(string message, string zone)
        {
            // An unknown zone word throws KeyNotFoundException here, before any message is sent.
            Collider zoneCollider = _zones[zone];
            // Once the player is in the car this collider is disabled, so zone messages are
            // dropped while driving.
            if (Player.GetComponent<CapsuleCollider>().enabled)
            {
                Send(Player, "OnTrigger" + message, zoneCollider);
            }
            // Keys are released even when no message was sent, so one key press serves at most one
            // trigger.
            Input.ReleaseKeys();
        }

        /// <summary>
        /// Gives the car's body a speed forward, as the stand-in has no physics to do it.
        /// </summary>
        public void Roll(float kmh)
        {
            // This replaces the whole velocity, dropping any sideways or vertical part. For
            // example, 60 km/h / 3.6 = 16.67 m/s along z.
            Car.GetComponent<Rigidbody>().velocity = new Vector3(0f, 0f, kmh / 3.6f);
        }

        /// <summary>
        /// Fixed steps: the player's and the car's FixedUpdate, then the coroutines.
        /// </summary>
        public void Wait(float seconds)
        {
            // The number of steps is rounded, so 25 s gives 1250 steps and 0.02 s gives one.
            long steps = (long)System.Math.Round(seconds / Time.fixedDeltaTime);
            for (long step = 0; step < steps; step++)
            {
                // The player runs before the car in each step. Keys are then released, so a press
                // lasts one step, and time advances last, resuming any coroutine whose wait has
                // ended.
                Send(Player, "FixedUpdate");
                Send(Car, "FixedUpdate");
                Input.ReleaseKeys();
                Time.Advance(Time.fixedDeltaTime);
            }
        }

        public string State()
        {
            return $"money '{MoneyText.text}' | hint '{Hint.text}' | catches {CatchAnimation.plays} | in car {InCar} at {Player.transform.position}"
                + $" | speed {Car.Speed()} '{SpeedText.text}' arrow {Arrow.localEulerAngles.z:0.0}"
                + $" | torque {string.Join(" ", System.Array.ConvertAll(Wheels, wheel => wheel.motorTorque.ToString("0.#")))}"
                + $" | steer {Wheels[0].steerAngle:0.#} | brake {Wheels[0].brakeTorque:0.#}";
        }

        private static T Make<T>(string name, Vector3 position) where T : Component, new()
        {
            GameObject gameObject = new GameObject(name);
            gameObject.transform.position = position;
            // A GameObject already owns its Transform, so Make<Transform> returns that one instead
            // of adding a second.
            return gameObject.GetComponent<T>() ?? gameObject.AddComponent<T>();
        }

        private static void Set(object target, string field, object value)
        {
            target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);
        }

        private static void Send(object target, string message, params object[] args)
        {
            // DoNotWrapExceptions lets a script's exception reach the caller as itself rather than
            // as a TargetInvocationException, so Program prints its real message. Only non-public
            // instance methods are found; any other method makes GetMethod return null.
            target.GetType().GetMethod(message, BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
        }
    }
}
