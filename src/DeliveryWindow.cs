/*
 * Tells the player that a bought part is on its way. It shows the part, the delivery time and the
 * premium cost of skipping the wait; SkipAction pays that cost and runs the skip callback.
 */
using System;
using UnityEngine;

public class DeliveryWindow : Window, IEscapeBackable
{
	public static DeliveryWindow instance;

	public Transform picAnchor;
	public TextMesh timeDisplay;
	public TextMesh skipCostDisplay;

	private int skipCost;
	private Action skipAction;
	private GameObject shownObject;

	public void Init()
	{
		instance = this;
		SetActive(false);
	}

	public void SetDeliveryConfirmation(int deliverySeconds, int skipCost, Action skipAction)
	{
		this.skipCost = skipCost;
		this.skipAction = skipAction;
		timeDisplay.text = FormatHelper.FormatSeconds(deliverySeconds);
		skipCostDisplay.text = skipCost.ToString("n0", FormatHelper.numberFormatter);
	}

	public void SetGameObject(GameObject go)
	{
		if (shownObject)
		{
			Destroy(shownObject);
		}
		shownObject = go;
		go.transform.parent = picAnchor;
		go.transform.localPosition = Vector3.zero;
	}

	public override void Show()
	{
		base.Show();
		EscapeButtonHandler.Register(this);
	}

	public override void Hide()
	{
		base.Hide();
		EscapeButtonHandler.Deregister(this);
	}

	public void EscapeButtonAction()
	{
		Hide();
	}

	void OkAction()
	{
		Hide();
	}

	void SkipAction()
	{
		if (PlayerData.TrySpendingCurrency(CurrencyType.Premium, skipCost))
		{
			Hide();
			if (skipAction != null)
			{
				skipAction();
			}
		}
		else
		{
			PopupManager.CreateInsufficientFundsPopup(CurrencyType.Premium);
		}
	}
}
