/*
 * Car section of the top bar: the car's name, tier badge and rating. It normally shows the
 * player's current car; panes may show another car until they reset it.
 */
using UnityEngine;

namespace Menu.PlayerInfo
{
    public class CarInfoDisplay : NamespacedMonoBehaviour
    {
        public TextMesh nameDisplay;
        public TextMesh ratingDisplay;
        public SpriteRenderer tierPic;

        public void SetCurrentPlayerCar()
        {
            SetPlayerCar(CarManager.Instance.CurrentPlayerCar);
        }

        public void SetPlayerCar(global::PlayerCar car)
        {
            if (car == null)
            {
                Set(string.Empty, 0, string.Empty);
                return;
            }
            Set(car.Data.displayName, car.Data.tier, car.GetRating().ToString());
        }

        public void SetCar(CarData car)
        {
            Set(car.displayName, car.tier, car.ratingBase.ToString());
        }

        void Set(string carName, int tier, string rating)
        {
            nameDisplay.text = carName;
            ratingDisplay.text = rating;
            tierPic.sprite = tier > 0 ? MenuSprites.GetTierSprite(tier) : null;
        }
    }
}
