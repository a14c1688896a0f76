/*
 * Fills a horizontal scroll list with one colour swatch per colour and selects one. Init must run
 * before LoadColors.
 */
using UnityEngine;

public class ColorPicker : MonoBehaviour
{
    public HorizontalScrollList scrollList;

    public void Init()
    {
        scrollList.Init();
    }

    public void LoadColors(Color[] colors, int selectedIndex)
    {
        scrollList.Clear();

        for (int i = 0; i < colors.Length; i++)
        {
            var element = ColorPickerElement.Create(colors[i]);
            scrollList.AddElement(element.transform);
        }

        // The list is finalised and its bounds reset before it scrolls to the selected index, and
        // only then is that element marked as current without animation.
        scrollList.RefreshEnd();
        scrollList.MoveBoundsBack();
        scrollList.FocusElement(selectedIndex);
        scrollList.ForceCurrentElement(selectedIndex, false);

        scrollList.enabled = true;
    }

    public void SetActive(bool active)
    {
        gameObject.SetActive(active);
    }
}
