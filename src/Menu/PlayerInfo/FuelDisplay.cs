/*
 * Shows the fuel gauge: the bar, a count and a warning mark for a fuel amount, or a full bar with
 * an infinity picture and its own colour for unlimited fuel. AnimateForFuelLoss plays a two-stage
 * move, and once the first stage ends PlayerData is refreshed and feedback plays. Pressing the
 * display opens the fuel mechanic pane when fuel is limited.
 */
using Menu.Buttons;
using UnityEngine;
using DG.Tweening;

namespace Menu.PlayerInfo
{
    public class FuelDisplay : NamespacedMonoBehaviour
    {
        public ColoredBar bar;
        public TextMesh countDisplay;
        public GameObject noFuelMark;
        public GameObject infinityPic;

        public Transform bg;
        public Transform main;

        public Color noninfColor;
        public Color infColor;

        public ParticleSystem particles;

        public void SetUnlimited()
        {
            bar.Set(1f);
            countDisplay.gameObject.SetActive(false);
            infinityPic.SetActive(true);
            noFuelMark.SetActive(false);
            bar.mainBar.GetComponent<Renderer>().material.color = infColor;
        }

        public void SetFuel(int currentFuel, int maxFuel)
        {
            // Below 3 fuel the bar uses ColoredBar's three-argument Set with the unclamped ratio;
            // from 3 up it uses the one-argument Set, clamped to 0..1.
            if (currentFuel < 3)
            {
                bar.Set(0, 0f, (float) currentFuel/maxFuel);
            }
            else
            {
                bar.Set(Mathf.Clamp01((float) currentFuel/maxFuel));
            }
            
            countDisplay.text = currentFuel.ToString();
            
            countDisplay.gameObject.SetActive(true);
            infinityPic.SetActive(false);
            
            // The warning uses <= 3, so at exactly 3 fuel the mark shows while the bar already
            // takes the plain branch.
            noFuelMark.SetActive(currentFuel <= 3);
        }

        /// <summary>
        /// The background moves over 0.2 s, then main starts after a 0.2 s delay. Its completion
        /// triggers AnimationRefreshVal, and the scale-up starts at 0.3 s.
        /// </summary>
        public void AnimateForFuelLoss()
        {
            bg.DOLocalMoveY(-50, 0.2f);
            main.DOLocalMoveY(-25, 0.2f).SetDelay(0.2f).OnComplete(AnimationRefreshVal);
            main.DOScale(Vector3.one*1.1f, 0.2f).SetDelay(0.3f);
        }

        void AnimationRefreshVal()
        {
            PlayerData.Refresh();
            
            MenuAudio.instance.PlayGratification();
            
            // Particles are optional; the Unity null check skips them when none are assigned.
            if(particles)
            {
                particles.Play();
            }
        }
        
        void PressedAction()
        {
            // Ignored while a promotion is being viewed or with unlimited fuel; otherwise it shows
            // an ad and opens the mechanic pane in Fuel mode.
            if (!GameSessionInfo.isViewingPromotion && !PlayerData.UnlimitedFuel)
            {
                ADManager.ShowADOnAnyWhere();
                MenuControl.instance.ShowMechanic(MechanicPane.Mode.Fuel);
            }
        }
    }
}
