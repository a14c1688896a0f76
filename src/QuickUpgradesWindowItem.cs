/*
 * One stage of one upgrade type in the quick-upgrades window. Its button calls ClickAction by name;
 * owned stages are clickable and fit that stage, the others are dimmed.
 */
using UnityEngine;

public class QuickUpgradesWindowItem : MonoBehaviour
{
	public SpriteRenderer pic;
	public TextMesh stageDisplay;
	public float disabledAlpha = 0.3f;

	private QuickUpgradesWindow control;
	private UpgradeType type;
	private int level;
	private bool clickable;

	public void Setup(QuickUpgradesWindow control, UpgradeType type, int level)
	{
		this.control = control;
		this.type = type;
		this.level = level;
		pic.sprite = MenuSprites.GetUpgradeSprite(type, level);
		stageDisplay.text = level.ToString();
	}

	public void SetClickable(bool clickable)
	{
		this.clickable = clickable;
		pic.SetSpriteAlpha(clickable ? 1f : disabledAlpha);
	}

	void ClickAction()
	{
		if (clickable)
		{
			control.ItemClicked(type, level);
		}
	}
}
