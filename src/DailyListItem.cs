/*
 * List entry for one daily race, spawned from a Resources prefab. SetDaily fills the name, reward
 * amount and currency icon, fuel cost and criminal picture, then RefreshCompletion maps a
 * DailyState to the mark, picture tint, busted overlay and grayscale. SetAnimatedBusted tweens the
 * busted overlay in while graying the picture. Grayscale works through the picture's material: a
 * nonzero value sets a shader float, and zero destroys the instanced material and restores the
 * shared one.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

public class DailyListItem : ButtonListItem
{
	private const string DailyPrefabPath = "Prefabs/DailyListItem";

	public TextMesh rewardAmountDisplay;
	public GameObject fuelGroup;
	public TextMesh fuelDisplay;
	public SpriteRenderer completionPic;
	public GameObject completionSlot;
	public Transform rewardGroup;
	public SpriteRenderer charPic;
	Material charPicBaseMaterial;
	public GameObject bustedObject;
	SpriteRenderer bustedPic;
	Vector3 bustedInitialScale;

	public static DailyListItem CreateDaily()
	{
		return CreationHelper.Spawn<DailyListItem>(DailyPrefabPath);
	}

	public void SetDaily(DailyRaceData dailyRace, DailyState state)
	{
		// The day number serves as both the name argument and the item id.
		nameDisplay.Refresh(nameDisplay.localizationId, dailyRace.day.ToString());
		itemId = dailyRace.day.ToString();

		Reward winReward = dailyRace.winReward;

		// Cash is shown whenever it is positive; otherwise the premium amount is shown, even when
		// it is zero.
		if (winReward.Cash > 0)
		{
			iconRenderer.sprite = MenuSprites.Instance.GetCurrencySprite(MenuSprites.CurrencySpriteType.CashColor);
			rewardAmountDisplay.text = winReward.Cash.ToString("n0", FormatHelper.numberFormatter);
		}
		else
		{
			iconRenderer.sprite = MenuSprites.Instance.GetCurrencySprite(MenuSprites.CurrencySpriteType.PremiumColor);
			rewardAmountDisplay.text = winReward.PremiumCurrency.ToString("n0", FormatHelper.numberFormatter);
		}

		// Shorter amounts shift the reward group right. Length 1 gives t = 1 and x = 0, length 6
		// gives t = 0.5 and x = -53, and 11 or more characters clamp to -106.
		rewardGroup.SetLocalPositionX(Mathf.Lerp(-106, 0, (11 - rewardAmountDisplay.text.Length)/10f));

		fuelDisplay.text = dailyRace.fuelCost.ToString();
		charPic.sprite = MenuSprites.Instance.dailyCharacters[dailyRace.criminalPicIndex];
		// Saves the shared material before any grayscale call so SetPicGrayscale can tell a
		// per-item copy apart from it.
		charPicBaseMaterial = charPic.sharedMaterial;

		RefreshCompletion(state);
	}

	public void RefreshCompletion(DailyState state)
	{
		// Only Completed grays and fades the picture and shows the busted overlay; Inactive
		// darkens the picture, and the other states keep it white.
		switch (state)
		{
			case DailyState.Inactive:
				completionPic.sprite = null;
				charPic.color = new Color(0.255f, 0.255f, 0.255f, 1);
				bustedObject.SetActive(false);
				SetPicGrayscale(0);
				completionSlot.SetActive(true);
				fuelGroup.SetActive(true);
				break;
			case DailyState.Active:
				completionPic.sprite = null;
				charPic.color = Color.white;
				bustedObject.SetActive(false);
				SetPicGrayscale(0);
				completionSlot.SetActive(false);
				fuelGroup.SetActive(true);
				break;
			case DailyState.ActiveFailed:
				completionPic.sprite = MenuSprites.Instance.crossSprite;
				completionPic.color = Color.red;
				charPic.color = Color.white;
				bustedObject.SetActive(false);
				SetPicGrayscale(0);
				completionSlot.SetActive(false);
				fuelGroup.SetActive(true);
				break;
			case DailyState.Completed:
				completionPic.sprite = MenuSprites.Instance.checkSprite;
				completionPic.color = Color.white;
				charPic.color = new Color(1, 1, 1, 0.313f);
				bustedObject.SetActive(true);
				SetPicGrayscale(1);
				completionSlot.SetActive(true);
				fuelGroup.SetActive(false);
				break;
			case DailyState.Failed:
				completionPic.sprite = MenuSprites.Instance.crossSprite;
				completionPic.color = Color.white;
				charPic.color = Color.white;
				bustedObject.SetActive(false);
				SetPicGrayscale(0);
				completionSlot.SetActive(true);
				fuelGroup.SetActive(true);
				break;
			default:
				completionPic.sprite = null;
				break;
		}
	}

	public void SetAnimatedBusted()
	{
		completionPic.sprite = MenuSprites.Instance.checkSprite;
		charPic.color = Color.white;
		SetPicGrayscale(0);
		completionSlot.SetActive(false);
		fuelGroup.SetActive(true);
		bustedObject.SetActive(true);
		bustedPic = bustedObject.GetComponent<SpriteRenderer>();
		// The overlay starts invisible, and its scale is saved so Anim can scale relative to it.
		bustedPic.SetSpriteAlpha(0);
		bustedInitialScale = bustedPic.transform.localScale;

        // After a 0.5 s delay, a one-second tween from 0 to 1 drives Anim. The completion slot is
        // checked before it is shown because the item may have been destroyed by then.
        DOTween.To(Anim, 0, 1, 1).SetDelay(0.5f).OnComplete(delegate () {
            if (completionSlot)
            {
                completionSlot.SetActive(true);
            }
        });
	}

	void Anim(float progress)
	{
		bustedPic.SetSpriteAlpha(progress);
		SetPicGrayscale(progress);
		// Scale runs from twice the saved size at progress 0 down to the saved size at 1.
		bustedObject.transform.localScale = bustedInitialScale * (2 - progress);
	}

	void SetPicGrayscale(float grayscale)
	{
		if (Mathf.Approximately(grayscale, 0))
		{
			if (charPic.material != charPicBaseMaterial)
			{
				// Destroys the per-item material copy made for grayscale before restoring the
				// shared one.
				Destroy(charPic.material);
				charPic.material = charPicBaseMaterial;
			}
		}
		else
		{
			// Reading Renderer.material gives this renderer its own material copy, so the factor
			// does not touch other items that share the base.
			charPic.material.SetFloat("_GrayscaleFactor", grayscale);
		}
	}
}
