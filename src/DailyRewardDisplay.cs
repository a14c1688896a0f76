/*
 * Draws one reward tile. Currency rewards get a spawned big-currency model at the picture slot
 * plus a tagged amount; other types get plain text made of type, id and amount. A checkmark marks
 * claimed rewards, hashed animator states drive the glow and check animations, and SetAlpha fades
 * background, model and text together.
 */
using UnityEngine;
using MIVEFEN.Localization;

public class DailyRewardDisplay : MonoBehaviour 
{
	[SerializeField]
	TMProFontLabel rewardText;
	[SerializeField]
	Transform picSlot;
    [SerializeField]
    GameObject checkmark;
    [SerializeField]
    SpriteRenderer bg;

	/// <summary>
	/// The spawned model and its renderer, kept so that SetAlpha can fade them and the next Set can
	/// replace them.
	/// </summary>
	GameObject rewardPic;
	Renderer rewardRenderer;

    [SerializeField]
    Animator anim;
    /// <summary>
    /// State names are hashed once per instance for Animator.Play.
    /// </summary>
    int glowAnimId = Animator.StringToHash("Glow");
    int checkAnimId = Animator.StringToHash("CheckAnim");

    public void Set(DailyReward dailyReward, bool claimed)
	{
		switch (dailyReward.type)
		{
			case DailyRewardType.CurrencyCash:
				SetForCurrency(CurrencyType.Cash, dailyReward.amount);
				break;
			case DailyRewardType.CurrencyPremium:
				SetForCurrency(CurrencyType.Premium, dailyReward.amount);
				break;
			case DailyRewardType.CurrencyVersus:
				SetForCurrency(CurrencyType.Versus, dailyReward.amount);
				break;

			case DailyRewardType.Part:
			case DailyRewardType.Schematic:
			case DailyRewardType.Chest:
			case DailyRewardType.Car:
				ClearPic();
                // These types show no picture, only a label such as type, id, then x and the
                // amount.
                SetText(dailyReward.type + " " + dailyReward.id + " x " + dailyReward.amount);
				break;
		}

        if (checkmark)
            checkmark.SetActive(claimed);
    }

    public void PlayAnimGlow()
    {
        // Enables the animator before each play.
        anim.enabled = true;
        anim.Play(glowAnimId);
    }

    public void PlayAnimCompleted()
    {
        if (checkmark)
            checkmark.SetActive(true);
        anim.enabled = true;
        anim.Play(checkAnimId);
    }

    public void SetUnderlay(Sprite underlaySprite)
    {
        if (bg)
            bg.sprite = underlaySprite;
    }

    public void SetAlpha(float alpha)
    {
        if (bg)
            bg.SetSpriteAlpha(alpha);
        if (rewardRenderer)
            rewardRenderer.SetMaterialAlpha(alpha);
        rewardText.Display.alpha = alpha;
    }

    private void SetText(string text)
	{
		if (rewardText)
            rewardText.SetLabelText(text);
	}

	private void ClearPic()
	{
		// Removes the previous model so that repeated Set calls do not stack pictures.
		if (rewardPic) Destroy(rewardPic);
		rewardRenderer = null;
	}

	private void SetForCurrency(CurrencyType type, int val)
	{
        SetText(MenuSprites.Instance.GetCurrencyTextTag(type) + " " + val.ToString(FormatHelper.numberFormatter));

        ClearPic();

        GameObject currencyPrefab = MenuSprites.Instance.GetBigCurrencyPrefab(type);
        // Spawned under this tile at the slot's local position and scale.
        rewardPic = CreationHelper.SpawnLocal(currencyPrefab, transform, picSlot.localPosition);
        rewardPic.transform.localScale = picSlot.localScale;
        rewardRenderer = rewardPic.GetComponentInChildren<Renderer>();
            
    }
}
