/*
 * Scales a bar's x axis by a fraction of the width captured on first Init. Animated targets above
 * 1 wrap around with Mathf.Repeat, so the bar can sweep past full and start again, as LevelDisplay
 * does when levels are gained.
 */
using UnityEngine;

namespace Menu.PlayerInfo
{
    public class AnimatedProgressBar : NamespacedMonoBehaviour
    {
        float val;

        float prevVal;
        float nextVal;

        float targetVal;
        bool isWrappingAround;

        float animProgress;

        bool isBeingAnimated;

        public Transform bar;

		float speed = 1f;
		Vector3 barInitialScale;

		bool initialized;

        void Awake()
        {
            Init();
        }

        /// <summary>
        /// Guarded so that SetImmediate called before Awake still captures the original scale
        /// exactly once.
        /// </summary>
        void Init()
        {
            if (!initialized)
            {
                enabled = isBeingAnimated;
                barInitialScale = bar.localScale;
                initialized = true;
            }
        }

        public void SetImmediate(float newVal)
        {
            Init();

            enabled = false;
            val = newVal;
            Refresh();
        }

        public void SetAnimated(float newVal)
        {
            // Unlike AnimatedDisplay, this always restarts, even when the value is unchanged.
            animProgress = 0f;
            nextVal = newVal;
            prevVal = val;
            enabled = true;
        }

        void Update()
        {
            if (animProgress < 1f)
            {
                animProgress += Time.deltaTime * speed;
                // Example: prevVal 0.8, nextVal 1.3, progress 0.5 gives a lerp of 1.05, and Repeat
                // makes it 0.05, so the bar has wrapped once.
                val = Mathf.Repeat(Mathf.Lerp(prevVal, nextVal, animProgress), 1f);
                Refresh();
            }
            else
            {
                StopAnimation();
            }
        }

        /// <summary>
        /// Forced finishes even when disabled, snapping to nextVal wrapped into 0..1 (1.3 becomes
        /// 0.3).
        /// </summary>
        public void StopAnimation(bool forced = false)
        {
            if(enabled || forced)
            {
                val = Mathf.Repeat(nextVal, 1f);
                enabled = false;
                Refresh();
            }
        }
        
        void Refresh()
        {
			bar.localScale = new Vector3(barInitialScale.x * val, barInitialScale.y, barInitialScale.z);
        }
    }
}
