/*
 * Shows a stat's current value together with a pending change: the number, the size of the change
 * with an arrow and a colour, and a three-segment bar. lowerIsBetter decides whether an increase
 * counts as an improvement. The bar keeps the current value's total length and marks the changed
 * part as its own segment.
 */
using UnityEngine;

public class ChangeableStatDisplay : StatDisplay
{
    public bool lowerIsBetter;
    public GameObject changeGroup;
    public TextMesh changeDisplay;
    public SpriteRenderer changeArrowRenderer;
    public TextMesh labelDisplay;
    private Color improvementColor = new Color(0.55f, 0.68f, 0.40f);
    private Color regressionColor = new Color(0.91f, 0.34f, 0.25f);

    public override void Set(int currentValue, int changeValue)
    {
        valueDisplay.text = currentValue.ToString("n0", FormatHelper.numberFormatter);
        changeGroup.SetActive(changeValue != 0);
        if (changeValue != 0)
        {
            changeDisplay.text = Mathf.Abs(changeValue).ToString();
            // The XOR is true for an improvement, meaning a rise when higher is better or a drop
            // when lower is better. For example, a change of -5 with lowerIsBetter gives false ^
            // true = true, which picks the improvement colour and the up arrow.
            changeDisplay.color = !((changeValue > 0) ^ lowerIsBetter) ? regressionColor : improvementColor;
            labelDisplay.color = !((changeValue > 0) ^ lowerIsBetter) ? regressionColor : improvementColor;
            changeArrowRenderer.sprite =
                !((changeValue > 0) ^ lowerIsBetter) ? MenuSprites.Instance.arrowDown : MenuSprites.Instance.arrowUp;
        }
        else
        {
            labelDisplay.color = Color.white;
        }

        float range = maxValue - minValue;
        float mainProgress = Helper.ProgressWithinBounds(currentValue, minValue, maxValue);
        // The change is expressed as a fraction of the whole range; for example, min 0, max 200
        // and a change of +50 give 0.25.
        float positiveProgress = changeValue <= 0 ? 0 : changeValue / range;
        float negativeProgress = changeValue >= 0 ? 0 : -changeValue / range;
        if (!lowerIsBetter)
        {
            // For a drop, the main segment is shortened by the amount lost, so that main plus the
            // drop segment still equals the current value. For example, 0.75 with a drop of 0.25
            // gives main 0.5 plus a 0.25 segment. lowerIsBetter only swaps which bar slot holds
            // the rise and which holds the drop.
            mainProgress -= negativeProgress;
            SetBarProgress(mainProgress, positiveProgress, negativeProgress);
        }
        else
        {
            mainProgress -= negativeProgress;
            SetBarProgress(mainProgress, negativeProgress, positiveProgress);
        }
    }

    private void SetBarProgress(float mainProgress, float secondaryProgress, float tertiaryProgress)
    {
        bar.Set(mainProgress, secondaryProgress, tertiaryProgress);
    }
}
