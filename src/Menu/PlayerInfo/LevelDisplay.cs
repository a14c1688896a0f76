/*
 * Shows the player's level and XP bar, animated or at once, remembering the last level so the bar
 * can wrap once for each level gained.
 */
using UnityEngine;

namespace Menu.PlayerInfo
{
    public class LevelDisplay : NamespacedMonoBehaviour
    {
        public AnimatedDisplay display;
        public AnimatedProgressBar bar;

        int lastLevel;

        public void SetLevel(int level, float xpProgress)
        {
            display.SetAnimated(level);
            // Example: lastLevel 4, new level 5, progress 0.3 gives a target of 1.3, so the bar
            // fills, wraps and ends at 0.3.
            bar.SetAnimated(xpProgress + (level - lastLevel));
            lastLevel = (int) PlayerData.Level;
        }

        public void SetLevelImmediate(int level, float xpProgress)
        {
            // lastLevel is read from PlayerData, not from the level argument.
            lastLevel = (int) PlayerData.Level;
            display.SetImmediate(level);
            bar.SetImmediate(xpProgress);
        }
    }
}
