/*
 * Shows the player's money and plays the catch animation; Player calls UpdateState after selling
 * and CatchFish after each catch.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FishermanSimulator
{
    class UI : MonoBehaviour
    {
        [SerializeField] private Player _player;
        [SerializeField] private Text _moneyText;
        [SerializeField] private Animation _catchFishAnimation;

        public void UpdateState()
        {
            // Reads Money only when called, so the text changes only after a sale.
            _moneyText.text = _player.Money.ToString();
        }

        public void CatchFish()
        {
            _catchFishAnimation.Play();
        }
    }
}
