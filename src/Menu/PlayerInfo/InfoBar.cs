/*
 * Top bar showing the player's car, funds, level and fuel. Awake calls Init, which refreshes the
 * car and every child display at once and publishes this object as the static instance, then
 * subscribes Refresh to PlayerData.ChangedEvent. Later changes therefore go through animated
 * refreshes, and OnDestroy removes the subscription. The remaining methods pass car choices, the
 * back button's action and the xmas decoration to child objects.
 */
using UnityEngine;

namespace Menu.PlayerInfo
{
    public class InfoBar : NamespacedMonoBehaviour
    {
        public static InfoBar instance;

        public CarInfoDisplay carDisplay;
        public FundsDisplay fundsDisplay;
        public LevelDisplay levelDisplay;
        public FuelDisplay fuelDisplay;
        public GameObject backButton;

        [SerializeField]
        private InfoBarSpacer spacer;

        [SerializeField]
        GameObject xmasChain;

        void Awake()
        {
            Init();

            // Added after Init, so the first fill is immediate and only later changes animate.
            PlayerData.ChangedEvent += Refresh;
        }

        /// <summary>
        /// Differs from RefreshImmediate by animating funds and level and leaving the car display
        /// alone.
        /// </summary>
        void Refresh()
        {
            fundsDisplay.Refresh();
            levelDisplay.SetLevel((int)PlayerData.Level, PlayerData.LevelProgress);
			if(PlayerData.UnlimitedFuel)
			{
                fuelDisplay.SetUnlimited();
			}
			else
			{
                fuelDisplay.SetFuel((int)PlayerData.Fuel, PlayerData.MaxFuel);
			}
        }

        /// <summary>
        /// Resets the car display to the player's current car, along with setting funds, level and
        /// fuel without animation.
        /// </summary>
        void RefreshImmediate()
        {
            carDisplay.SetCurrentPlayerCar();
            fundsDisplay.RefreshImmediate();
            levelDisplay.SetLevelImmediate((int)PlayerData.Level, PlayerData.LevelProgress);
            if(PlayerData.UnlimitedFuel)
            {
                fuelDisplay.SetUnlimited();
			}
			else
			{
			    fuelDisplay.SetFuel((int)PlayerData.Fuel, PlayerData.MaxFuel);
			}
        }

        public void Init()
        {
            // The spacer is optional and refreshed only when assigned.
            if (spacer)
            {
                spacer.Refresh();
            }

            RefreshImmediate();

            // The static instance is set only after the immediate refresh, and a later Init call
            // replaces it with that caller.
            instance = this;
        }

        public void Toggle(bool enable)
        {
            Toggle(enable, true);
        }

        public void Toggle(bool enable, bool animated)
        {
            if (enable)
            {
                gameObject.SetActive(true);
				
            }
            else
            {
                gameObject.SetActive(false);
            }
        }

        public void ToggleBackButton(bool enable)
        {
            backButton.SetActive(enable);
        }

        public void SetBackButtonActionName(string name)
        {
            // Changes which action name the back button's MenuButton uses, such as BackAction
            // here.
            backButton.GetComponent<MenuButton>().actionName = name;
        }

        public void SetCar(CarData car)
        {
            carDisplay.SetCar(car);
        }

        public void SetPlayerCar(global::PlayerCar car)
        {
            carDisplay.SetPlayerCar(car);
        }

        public void ResetCar()
        {
            carDisplay.SetCurrentPlayerCar();
        }

        void BackAction()
        {
            MenuControl.instance.GoBack();
        }

        void ShopAction()
        {
            MenuControl.instance.ShowShop();
        }

	    public void SetXmas(bool xmasEnabled)
	    {
		    xmasChain.SetActive(xmasEnabled);
	    }

		void OnDestroy()
		{
			PlayerData.ChangedEvent -= Refresh;
		}
    }
}
