/*
 * TextMeshPro version of the localized label. Start and Refresh fill the text from
 * LocalizationManager using localizationId and localizationParams. The two-argument Refresh
 * replaces both of those first. RefreshExplicit and SetLabelText show fixed text instead.
 */
using TMPro;
using UnityEngine;

namespace MIVEFEN.Localization
{
    public class TMProLocalizedLabel : MonoBehaviour
    {
        public string localizationId;
        public string[] localizationParams = new string[1];

        private TMP_Text display;

        public TMP_Text Display
        {
            get
            {
                if (display == null)
                {
                    display = GetComponent<TMP_Text>();
                    // This adds the 3D TextMeshPro component, not the UI variant.
                    if (display == null)
                        display = gameObject.AddComponent<TextMeshPro>();
                }
                return display;
            }
        }

        public string text
        {
            get { return Display.text; }
        }

        private void Start()
        {
            Refresh();
        }

        public void Refresh()
        {
            if (!string.IsNullOrEmpty(localizationId))
                Display.text = LocalizationManager.GetText(localizationId, localizationParams);
        }

        public void Refresh(string id, params string[] parameters)
        {
            localizationId = id;
            localizationParams = parameters;
            Display.text = LocalizationManager.GetText(id, parameters);
        }

        public void RefreshExplicit(string explicitText)
        {
            // Clearing the id means later parameterless Refresh calls, including the one in Start,
            // leave this explicit text in place.
            localizationId = null;
            Display.text = explicitText;
        }

        public void SetLabelText(string labelText)
        {
            RefreshExplicit(labelText);
        }
    }
}
