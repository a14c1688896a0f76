/*
 * Keeps the cash, premium and optional versus currency displays in sync with PlayerData, either
 * animated or at once. Both paths first call PlaySounds, which compares the new totals with those
 * it recorded last time and plays a sound on any change.
 */
using UnityEngine;

namespace Menu.PlayerInfo
{
    public class FundsDisplay : NamespacedMonoBehaviour
    {
        public AnimatedDisplay cashDisplay;
        public AnimatedDisplay premiumDisplay;
        public AnimatedDisplay versusDisplay;

        int lastCash;
        int lastPremium;
        int lastVersus;

        /// <summary>
        /// The first call only records totals, so the initial fill plays no sound.
        /// </summary>
        bool firstUpdate = true;

        public void RefreshImmediate()
        {
            PlaySounds();

            cashDisplay.SetImmediate((int)PlayerData.Cash);
            premiumDisplay.SetImmediate((int)PlayerData.PremiumCurrency);
            if (versusDisplay)
            {
                versusDisplay.SetImmediate((int)PlayerData.VersusCurrency);
            }
        }

        public void Refresh()
        {
            PlaySounds();

            cashDisplay.SetAnimated((int)PlayerData.Cash);
            premiumDisplay.SetAnimated((int)PlayerData.PremiumCurrency);
            if (versusDisplay)
            {
                versusDisplay.SetAnimated((int) PlayerData.VersusCurrency);
            }
        }

        void PlaySounds()
        {
            if(!firstUpdate)
            {
                int newCash = (int)PlayerData.Cash;
                int newPremium = (int)PlayerData.PremiumCurrency;
                int newVersus = (int)PlayerData.VersusCurrency;

                // The versus total counts only when a versus display is assigned.
                if (newCash != lastCash || newPremium != lastPremium || (versusDisplay && newVersus != lastVersus))
                {
                    MenuAudio.instance.PlayCurrencyUp();
                }
            }

            // Recorded every time, even with no change, so the next call compares against the
            // latest values.
            lastCash = (int)PlayerData.Cash;
            lastPremium = (int)PlayerData.PremiumCurrency;
            lastVersus = (int)PlayerData.VersusCurrency;
            firstUpdate = false;
        }
    }
}
