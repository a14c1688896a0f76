/*
 * Horizontal roller that settles on whole pages. Page 1 sits at end and each next page is
 * pageWidth lower, down to start. On release it eases onto the nearest page and reports the
 * 1-based page number when the page changes.
 */
using System;
using UnityEngine;

public class PagedHorizontalRoller : HorizontalRoller
{
	public float pageWidth = 1f;

	private int currentPage = 1;
	private Action<int> onPageChange;

	public int PageCount
	{
		get { return Mathf.Max(Mathf.RoundToInt((end - start) / pageWidth) + 1, 1); }
	}

	public void SetOnPageChange(Action<int> onPageChange)
	{
		this.onPageChange = onPageChange;
	}

	public override void MoveToEnd()
	{
		base.MoveToEnd();
		SetPage(1);
	}

	public override void MoveToStart()
	{
		base.MoveToStart();
		SetPage(PageCount);
	}

	public override void Released()
	{
		base.Released();
		int index = Mathf.RoundToInt((end - currentCoord) / pageWidth);
		SetPage(Mathf.Clamp(index, 0, PageCount - 1) + 1);
	}

	private void SetPage(int page)
	{
		currentPage = page;
		if (onPageChange != null)
		{
			onPageChange(page);
		}
	}

	private void Update()
	{
		float target = end - pageWidth * (currentPage - 1);
		if (isHeld)
		{
			currentCoord = Mathf.Clamp(currentCoord, start, end);
		}
		else
		{
			currentCoord = Mathf.Lerp(currentCoord, target, 0.2f);
			if (Mathf.Abs(currentCoord - target) < 0.01f)
			{
				currentCoord = target;
				speed = 0;
				enabled = false;
			}
		}
		ApplyMove();
	}
}
