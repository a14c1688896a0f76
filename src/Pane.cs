/*
 * Base of every menu screen. MenuControl calls Init once while the pane is still inactive, then
 * Show and Hide as the pane stack changes. Show activates the pane and reports PaneShown; Hide
 * deactivates it and reports PaneHidden, which is what lets MenuControl show the next pane.
 */
using UnityEngine;

public class Pane : NamespacedMonoBehaviour
{
	public PaneType type;
	public bool hasTopBar = true;
	public bool hasBackOnTopBar = true;

	public virtual void Init()
	{
	}

	public virtual void Refresh()
	{
	}

	public void Show()
	{
		gameObject.SetActive(true);
		WillShow();
		ShowFinished();
		MenuControl.instance.PaneShown(this);
	}

	public void Hide()
	{
		WillHide();
		MenuControl.instance.PaneWillHide(this);
		HideFinished();
		gameObject.SetActive(false);
		MenuControl.instance.PaneHidden(this);
	}

	protected virtual void WillShow()
	{
	}

	protected virtual void ShowFinished()
	{
	}

	protected virtual void WillHide()
	{
	}

	protected virtual void HideFinished()
	{
	}

	public virtual bool CanHide()
	{
		return true;
	}

	public virtual void PrepareToHide()
	{
	}

	public virtual void WillDestroy()
	{
	}

	private void OnDestroy()
	{
		WillDestroy();
	}
}
