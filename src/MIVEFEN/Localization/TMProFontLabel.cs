/*
 * Sets plain, unlocalized text on a TMP_Text. The first read of Display finds the TMP_Text on this
 * object, or adds a 3D TextMeshPro if there is none.
 */
using TMPro;
using UnityEngine;

namespace MIVEFEN.Localization
{
    public class TMProFontLabel : MonoBehaviour
    {
        private TMP_Text display;

        public TMP_Text Display
        {
            get
            {
                if (display == null)
                {
                    display = GetComponent<TMP_Text>();
                    if (display == null)
                        display = gameObject.AddComponent<TextMeshPro>();
                }
                return display;
            }
        }

        public void SetLabelText(string labelText)
        {
            Display.text = labelText;
        }
    }
}
