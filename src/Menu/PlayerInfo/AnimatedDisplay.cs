/*
 * Counts a displayed integer from its old value to a new one over 1/speed seconds, one second at
 * the default speed. The component is enabled only while animating, so Update runs only then;
 * SetImmediate and StopAnimation jump straight to a value and disable it.
 */
using UnityEngine;

namespace Menu.PlayerInfo
{
    public class AnimatedDisplay : NamespacedMonoBehaviour
    {
        public TextMesh display;

        int val;

        int prevVal;
        int nextVal;

        float animProgress;

        bool isBeingAnimated;

        float speed=1f;

        void Awake()
        {
            enabled = isBeingAnimated;
        }

        public void SetImmediate(int newVal)
        {
            enabled = false;
            val = newVal;
            Refresh();
        }

        public void SetAnimated(int newVal)
        {
            // Setting the value already shown does not restart the animation.
            if(val != newVal)
            {
                animProgress = 0f;
                nextVal = newVal;
                prevVal = val;
                enabled = true;
            }
        }

        void Update()
        {
            if (animProgress < 1f)
            {
                animProgress += Time.deltaTime * speed;
                // The int cast truncates. Lerping from 0 to 10 at progress 0.55 shows 5. The final
                // frame sets nextVal exactly.
                val = (int)Mathf.Lerp(prevVal, nextVal, animProgress);
                Refresh();
            }
            else
            {
                val = nextVal;
                Refresh();
                enabled = false;
            }
        }

        /// <summary>
        /// Jumps to the target only if an animation is running; otherwise the shown value stays.
        /// </summary>
        public void StopAnimation()
        {
            if(enabled)
            {
                val = nextVal;
                enabled = false;
                Refresh();
            }
        }

        void Refresh()
        {
            display.text = val.ToString("n0", FormatHelper.numberFormatter);
        }
    }

}
