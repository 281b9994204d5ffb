/*
 * Runs the player's trigger zones, fishing, selling and driving. Entering a fishing zone starts a
 * coroutine that adds a random fish every ten seconds until the zone is left; entering a sell zone
 * turns all held fish into Money and refreshes the UI. Holding F inside a car trigger calls
 * Car.Enter and switches off the player's own physics. While in the car, FixedUpdate passes axis
 * input to Car.Move each physics step, and holding Escape undoes the entry.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace FishermanSimulator
{
    /// <summary>
    /// Order matters: CatchingFish maps random 0..5 to these in declaration order.
    /// </summary>
    public enum Fish { Sazan, Som, Krasnoperka, Karas, Bichok, Gorchak };

    class Player : MonoBehaviour
    {
        [SerializeField] private UI _ui;
        [SerializeField] private Text _hint;
        [SerializeField] private Car _car;

        /// <summary>
        /// Filled only by CatchingFish and emptied only by Sell.
        /// </summary>
        private Inventory _inventory = new Inventory();

        private CapsuleCollider _collider;
        private Rigidbody _rigidbody;
        private Coroutine _currentCoroutine;
        private bool _inCar;

        /// <summary>
        /// Only raised, in Sell.
        /// </summary>
        public int Money { get; private set; }

        private void Start()
        {
            _collider = GetComponent<CapsuleCollider>();
            _rigidbody = GetComponent<Rigidbody>();
        }

        private void OnTriggerEnter(Collider col)
        {
            if (col.tag == "SellZone")
            {
                Sell(_inventory);
            }

            if (col.tag == "FishingZone")
            {
                // Only one catch runs at a time; entering a second fishing zone restarts it.
                if (_currentCoroutine != null)
                {
                    StopCoroutine(_currentCoroutine);
                }
                _currentCoroutine = StartCoroutine(CatchingFish());
            }
        }

        private void OnTriggerExit(Collider col)
        {
            if(col.tag == "FishingZone")
            {
                StopCoroutine(_currentCoroutine);
            }

            // Leaving any trigger clears the hint, not just the car trigger.
            _hint.text = "";
        }

        private void OnTriggerStay(Collider col)
        {
            if(col.tag == "Car")
            {
                _hint.text = "Войти F";

                // Held rather than down: a key is down for one frame only, and a frame may run no
                // physics step, so a down check here and in FixedUpdate can miss presses.
                if(Input.GetKey(KeyCode.F))
                {
                    if(!_inCar)
                    {
                        _car.Enter();
                        _inCar = true;

                        // With no collider and a kinematic body, the player stops reacting to
                        // physics and is carried by the car it is parented to.
                        _collider.enabled = false;
                        _rigidbody.isKinematic = true;
                        _hint.text = "";
                    }
                }
            }
        }

        private void FixedUpdate()
        {
            if (_inCar)
            {
                // Vertical drives torque, Horizontal steers and Jump brakes.
                _car.Move(Input.GetAxis("Vertical"), Input.GetAxis("Horizontal"), Input.GetAxis("Jump"));

                // The exit hint appears only below speed 1, but the Escape check below runs at any
                // speed.
                if (_car.Speed() == 0)
                {
                    _hint.text = "Выйти ESC";
                }
                else if (!string.IsNullOrEmpty(_hint.text))
                {
                    _hint.text = null;
                }

                if(Input.GetKey(KeyCode.Escape))
                {
                    _car.Exit();
                    _inCar = false;

                    _collider.enabled = true;
                    _rigidbody.isKinematic = false;
                    _hint.text = "";
                }
            }
        }

        private void Sell(Inventory inventory)
        {
            // Two Sazan and one Gorchak sell for 600 + 600 + 100 = 1300.
            for(int i = 0; i < inventory.Fishes.Count; i++)
            {
                switch (inventory.Fishes[i])
                {
                    case Fish.Sazan:
                        Money += 600;
                        break;
                    case Fish.Som:
                        Money += 500;
                        break;
                    case Fish.Krasnoperka:
                        Money += 400;
                        break;
                    case Fish.Karas:
                        Money += 300;
                        break;
                    case Fish.Bichok:
                        Money += 200;
                        break;
                    case Fish.Gorchak:
                        Money += 100;
                        break;
                }
            }

            // Emptied so each fish is sold only once.
            inventory.Fishes.Clear();

            _ui.UpdateState();
        }

        private IEnumerator CatchingFish()
        {
            while (true)
            {
                // The first fish comes only after a full ten seconds, so leaving the zone sooner
                // yields nothing.
                yield return new WaitForSeconds(10);

                // Integer Random.Range excludes the maximum, giving 0..5 with equal odds.
                int type = Random.Range(0, 6);
                Fish fishType = Fish.Gorchak;

                switch (type)
                {
                    case 0:
                        fishType = Fish.Sazan;
                        break;
                    case 1:
                        fishType = Fish.Som;
                        break;
                    case 2:
                        fishType = Fish.Krasnoperka;
                        break;
                    case 3:
                        fishType = Fish.Karas;
                        break;
                    case 4:
                        fishType = Fish.Bichok;
                        break;
                    case 5:
                        fishType = Fish.Gorchak;
                        break;
                }

                _inventory.Add(fishType);
                _ui.CatchFish();
            }
        }

        private class Inventory
        {
            public void Add(Fish fish)
            {
                Fishes.Add(fish);
            }

            public System.Collections.Generic.List<Fish> Fishes = new System.Collections.Generic.List<Fish>();
        }
    }
}
