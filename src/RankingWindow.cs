/*
 * Shows a tier's progress through its influence (ranking) races as checkboxes. After a win the
 * newest check can be animated in once the window is shown; closing runs the button action.
 */
using System;
using UnityEngine;
using MIVEFEN.Localization;

public class RankingWindow : Window, IEscapeBackable
{
	public TMLocalizedLabel tierDisplay;
	public CheckboxGroup checkboxes;
	public float animDelay = 0.5f;

	private Action buttonAction;
	private int shownStep;
	private int maxStep;
	private bool animatePending;

	public void SetForTier(int tier, bool lastWinPending)
	{
		InfluenceRaceGroup group = RaceManager.Instance.GetTierData(tier).influenceRaceGroup;
		maxStep = group.MaxStep;
		shownStep = Mathf.Clamp(lastWinPending ? group.CurrentStep - 1 : group.CurrentStep, 0, maxStep);
		tierDisplay.Refresh("ranking_tier", tier.ToString());
		checkboxes.Set(maxStep, shownStep);
		animatePending = false;
	}

	public void AnimateForNext()
	{
		animatePending = shownStep < maxStep;
	}

	public void SetButtonAction(Action action)
	{
		buttonAction = action;
	}

	public override void Show()
	{
		base.Show();
		EscapeButtonHandler.Register(this);
		if (animatePending)
		{
			animatePending = false;
			checkboxes.AnimateForNext(animDelay);
		}
	}

	public override void Hide()
	{
		base.Hide();
		EscapeButtonHandler.Deregister(this);
	}

	public void EscapeButtonAction()
	{
		CloseAction();
	}

	void CloseAction()
	{
		Hide();
		if (buttonAction != null)
		{
			Action action = buttonAction;
			buttonAction = null;
			action();
		}
	}
}
