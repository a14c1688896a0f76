/*
 * Level-up window: shows the new level and grants its premium reward (the fuel refill was already
 * given by PlayerData.AwardLevel). Closing it runs the done callback, which awards the next pending
 * level if there is one.
 */
using System;
using UnityEngine;

public class PopupLevel : Window, IEscapeBackable
{
	public TextMesh levelDisplay;
	public TextMesh rewardDisplay;
	public GameObject rewardGroup;
	public GameObject fuelRefillGroup;

	private Action onDone;

	public void Show(int level, PlayerLevelData levelData, Action onDone)
	{
		this.onDone = onDone;
		levelDisplay.text = level.ToString();
		rewardGroup.SetActive(levelData.reward > 0);
		rewardDisplay.text = levelData.reward.ToString("n0", FormatHelper.numberFormatter);
		fuelRefillGroup.SetActive(levelData.refillFuel);
		if (levelData.reward > 0)
		{
			PlayerData.AddCurrency(CurrencyType.Premium, levelData.reward);
		}
		Show();
		EscapeButtonHandler.Register(this);
	}

	public void EscapeButtonAction()
	{
		OkAction();
	}

	void OkAction()
	{
		Hide();
		EscapeButtonHandler.Deregister(this);
		if (onDone != null)
		{
			Action action = onDone;
			onDone = null;
			action();
		}
	}
}
