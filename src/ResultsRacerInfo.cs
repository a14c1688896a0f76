/*
 * Drives one racer's results panel. SetRacer and the badge setters fill the info badge,
 * SetRaceResult writes the final figures and plate sprite, and StartAnimation plays the delayed
 * reveal. StartAnimation has to follow SetRaceResult, because its time count-up runs from zero to
 * the totalTime stored there. Each text, clock and label material gets the divider's world y as
 * _CutoffY.
 */
using UnityEngine;
using MIVEFEN.Localization;
using DG.Tweening;

public class ResultsRacerInfo : MonoBehaviour {

	[SerializeField]
	public RacerInfoBadge infoBadge;
	[SerializeField]
	public TextMesh totalTimeDisplay;
	[SerializeField]
	public TextMesh finishSpeedDisplay;
	[SerializeField]
	public TextMesh timeTo60Display;
	[SerializeField]
	public TextMesh timeTo100Display;
	[SerializeField]
	public Renderer[] labelRenderers;
	[SerializeField]
	public SpriteRenderer clockPic;

	[SerializeField]
	public SpriteRenderer resultPlate;
	[SerializeField]
	public Sprite winnerPlateSprite;
	[SerializeField]
	public Sprite loserPlateSprite;

	[SerializeField]
	public Transform divider;

	[SerializeField]
	public Transform timeGroup;
	/// <summary>
	/// Rest positions and scale are captured in Init before StartAnimation offsets the groups, so
	/// the tweens return each element to where it was placed.
	/// </summary>
	Vector3 timeGroupInitialPosition;
	[SerializeField]
	public Transform statsGroup;
	Vector3 statsGroupInitialPosition;

	[SerializeField]
	public Transform resultGroup;
	Vector3 resultGroupInitialScale;

	/// <summary>
	/// Final time in milliseconds, stored by SetRaceResult and used by StartAnimation as the
	/// count-up target.
	/// </summary>
	int totalTime;

	void Init() {
		timeGroupInitialPosition = timeGroup.localPosition;
		statsGroupInitialPosition = statsGroup.localPosition;
		resultGroupInitialScale = resultGroup.localScale;

		UpdateCutoffThreshold();
	}

	public void SetRacer(string name, string carName, int rating, int tier) {
		infoBadge.Set(name, carName, rating, tier);
	}

	public void SetPolice() {
		infoBadge.SetForPolice();
	}

	public void SetCriminal(int index) {
		infoBadge.SetForCriminal(index);
	}

	void SetBoss(Sprite sprite) {
		infoBadge.SetForBoss(sprite);
	}

	void SetBoss(GameObject go) {
		infoBadge.SetForBoss(go);
	}

	/// <summary>
	/// Instantiates a copy of the map object for id and hands the copy to the badge.
	/// </summary>
	public void SetBoss(string id) {
		var go = Instantiate(MenuSprites.Instance.GetMapGameObject(id));
		SetBoss(go);
	}

	public void SetMultiplayerAvatar(Texture2D tex) {
		infoBadge.SetForMultiplayer(tex);
	}

	public void SetMultiplayerAvatar(Sprite sprite) {
		infoBadge.SetForMultiplayer(sprite);
	}

	/// <summary>
	/// Uses renderer.material, which gives each renderer its own material instance, so _CutoffY set
	/// here affects only this panel.
	/// </summary>
	void UpdateCutoffThreshold() {
		var yThreshold = divider.position.y;
		totalTimeDisplay.GetComponent<Renderer>().material.SetFloat("_CutoffY", yThreshold);
		clockPic.material.SetFloat("_CutoffY", yThreshold);
		finishSpeedDisplay.GetComponent<Renderer>().material.SetFloat("_CutoffY", yThreshold);
		timeTo60Display.GetComponent<Renderer>().material.SetFloat("_CutoffY", yThreshold);
		timeTo100Display.GetComponent<Renderer>().material.SetFloat("_CutoffY", yThreshold);
		foreach(var item in labelRenderers) {
			item.material.SetFloat("_CutoffY", yThreshold);
		}
	}

	public void SetRaceResult(bool hasWon, int totalTime, float finishSpeed, int? timeTo60, int? timeTo100) {
		this.totalTime = totalTime;

		totalTimeDisplay.text = FormatHelper.FormatTimeMillis(totalTime, false);

		finishSpeedDisplay.text = finishSpeed.ToString("f2");
		// A null split time shows placeholder dashes; otherwise the milliseconds are formatted
		// with an s suffix.
		timeTo60Display.text = timeTo60 == null ? "--.---" : FormatHelper.FormatTimeMillis(timeTo60.Value, false) + "s";
		timeTo100Display.text = timeTo100 == null ? "--.---" : FormatHelper.FormatTimeMillis(timeTo100.Value, false) + "s";

		resultPlate.sprite = hasWon ? winnerPlateSprite : loserPlateSprite;
	}

	/// <summary>
	/// Starts each element offset: the time group 100 units below its place, the stats 100 above,
	/// and the result plate at double scale and transparent. With delay 2.0, the divider fades in
	/// from 2.0 s and the stats slide back from 2.1 s.
	/// </summary>
	public void StartAnimation(float delay) {
		Init();

		infoBadge.PrepareForAnimation();

		var dividerRenderer = divider.GetComponent<Renderer>();
		dividerRenderer.material.SetAlpha(0.0f);
		DG.Tweening.DOTween.To(x => dividerRenderer.material.SetAlpha(x), 0.0f, 1.0f, 0.2f)
			.SetDelay(delay);

		var d = DG.Tweening.DOTween.Sequence();
		timeGroup.SetLocalPositionY(timeGroupInitialPosition.y - 100.0f);
		d.Append(timeGroup.DOLocalMoveY(timeGroupInitialPosition.y, 0.5f).SetDelay(delay + 0.1f));
		d.Append(timeGroup.DOPunchScale(new Vector3(0.25f, 0.25f, 0.25f), 0.5f, 0, 2.0f));

		// Counts the displayed time from 0 up to totalTime over 0.75 s, starting at delay.
		DG.Tweening.DOTween.To(x => SetTime((int)x), 0.0f, totalTime, 0.75f)
			.SetDelay(delay);

		statsGroup.SetLocalPositionY(statsGroupInitialPosition.y + 100.0f);
		statsGroup.DOLocalMoveY(statsGroupInitialPosition.y, 0.5f).SetDelay(delay + 0.1f);

		resultGroup.localScale = 2.0f * resultGroupInitialScale;
		SetResultAlpha(0.0f);
		var re = DG.Tweening.DOTween.Sequence();
		re.Append(resultGroup.DOScale(resultGroupInitialScale, 0.25f).SetDelay(delay + 0.5f));
		re.Join(DG.Tweening.DOTween.To(SetResultAlpha, 0.0f, 1.0f, 0.25f));
		re.Append(DG.Tweening.DOTween.To(x => resultPlate.material.SetFloat("_Progress", x), 0.0f, 1.0f, 0.5f));

		infoBadge.StartAnimation(delay);
	}

	void SetTime(int time) {
		totalTimeDisplay.text = FormatHelper.FormatTimeMillis(time, true);
	}

	void SetResultAlpha(float alpha) {
		resultPlate.SetSpriteAlpha(alpha);
	}

	public void SetActive(bool active) {
		gameObject.SetActive(active);
	}
}
