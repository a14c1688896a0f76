/*
 * Shows localized text on a TextMesh. The text is looked up in LocalizationManager by
 * localizationId and localizationParams once in Start and again on each Refresh. The TextMesh is
 * found or added the first time Display is read.
 */
using UnityEngine;

namespace MIVEFEN.Localization
{
    public class TMLocalizedLabel : MonoBehaviour
    {
        public string localizationId;
        public string[] localizationParams = new string[0];

        private TextMesh display;

        public TextMesh Display
        {
            get
            {
                if (display == null)
                {
                    display = GetComponent<TextMesh>();
                    if (display == null)
                        display = gameObject.AddComponent<TextMesh>();
                }
                return display;
            }
        }

        private void Start()
        {
            Refresh();
        }

        public void Refresh()
        {
            // A null or empty id leaves the current text as it is, so a label placed without an id
            // keeps its text.
            if (!string.IsNullOrEmpty(localizationId))
                Display.text = LocalizationManager.GetText(localizationId, localizationParams);
        }

        public void Refresh(string id, params string[] parameters)
        {
            // Keeping the id and parameters lets a later parameterless Refresh repeat this same
            // lookup.
            localizationId = id;
            localizationParams = parameters;
            Display.text = LocalizationManager.GetText(id, parameters);
        }
    }
}
