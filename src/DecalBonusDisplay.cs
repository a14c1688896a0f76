/*
 * Shows a cash bonus as a plus sign and the amount with invariant thousands separators, e.g. 1500
 * as "+1,500".
 */
using UnityEngine;

public class DecalBonusDisplay : MonoBehaviour
{
	public TextMesh bonusDisplay;

	public void SetBonus(int cashBonus)
	{
		bonusDisplay.text = "+" + cashBonus.ToString("n0", FormatHelper.numberFormatter);
	}

	public void SetActive(bool active)
	{
		gameObject.SetActive(active);
	}
}
