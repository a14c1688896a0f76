/*
 * Shows one reward amount in a TextMesh, either set at once or animated. When animated, the icon
 * slides in from an x offset while spinning, the number counts up from zero and swells once, and
 * the optional divider fades in. On each update of the icon sequence, RefreshIcon passes the
 * icon's world x to the "_CutoffX" shader value of the text and label, and shows the currency icon
 * only while it lies right of the moving icon. The component is enabled when the animation starts
 * and disabled when the icon sequence completes.
 */
using DG.Tweening;

using UnityEngine;

public class ResultsReward : MonoBehaviour {
	public TextMesh rewardDisplay;
	public TextMesh label;
	public Transform icon;
	public GameObject currencyIcon;
	public SpriteRenderer glow;
	float currentCount;
	public Renderer divider;

	float animTime = 1f;

	/// <summary>
	/// The icon starts this far to the right of its resting local x and slides back to it.
	/// </summary>
	public float posOffset = 600;

	public void SetCurrency( CurrencyType currencyType ) {
		Sprite sprite = MenuSprites.Instance.GetCurrencySprite( currencyType );
		SpriteRenderer sr = currencyIcon.GetComponent<SpriteRenderer>();
		if ( sr ) {
			sr.sprite = sprite;
		}
		rewardDisplay.color = MenuSprites.Instance.GetCurrencyColor( currencyType );
	}
	public void Set( int reward ) {
		currentCount = reward;
		RefreshText();
	}
	public void SetAnimated( int reward, float delay ) {
		Vector3 targetPos = icon.localPosition;
		icon.SetLocalPositionX( targetPos.x + posOffset );
		if ( divider ) divider.SetMaterialAlpha( 0 );

		Sequence mySequence = DOTween.Sequence();
		mySequence.Append(icon.DOLocalMove(targetPos, animTime).SetDelay(delay));
		mySequence.Join(icon.DOLocalRotate( new Vector3( 0, 0, 360f*3), animTime, RotateMode.FastBeyond360 ).SetEase( Ease.Linear ));
		mySequence.OnUpdate( RefreshIcon ).OnComplete( AnimationCompleted );
		mySequence.Play();

		UpdateCount( 0 );
		// With the default animTime of 1 the count takes 0.5 s and starts 0.5 s after the icon.
		// For delay 0.2 it runs from 0.7 s to 1.2 s, so it ends when the icon's 1 s move ends.
		float rollDuration = animTime - 0.5f;
		DOTween.To( UpdateCount, 0, reward, rollDuration ).SetDelay( delay + 0.5f );

		Vector3 scale = rewardDisplay.transform.localScale;
		Sequence mySeq = DOTween.Sequence();
		// The text grows to 1.5 times its size over 75% of the roll (0.375 s by default), then
		// shrinks back over the remaining 25% (0.125 s).
		mySeq.Append( rewardDisplay.transform.DOScale( scale * 1.5f, rollDuration* 0.75f ).SetDelay( delay + 0.5f ) );
		mySeq.Append( rewardDisplay.transform.DOScale( scale, rollDuration * 0.25f ) );
		// The divider fade is placed on this sequence's own timeline at delay + 0.5 and runs alpha
		// 0 to 1 over 0.75 s.
		if ( divider ) mySeq.Insert( delay + 0.5f, DOTween.To( x => { divider.SetMaterialAlpha(x); }, 0, 1f, .75f ) );

		enabled = true;
	}
	void AnimationCompleted() {
		enabled = false;
	}
	void UpdateCount( float count ) {
		currentCount = count;
		RefreshText();
	}
	void RefreshText() {
		// The cast drops the fraction while the tween passes through fractional counts, so 1234.9
		// displays as 1234 with no decimals, grouped by the shared formatter.
		rewardDisplay.text = ( (int)currentCount ).ToString( "n0", FormatHelper.numberFormatter );
	}

	void Show() {
		SetActive( true );
	}
	public void SetActive( bool active ) {
		// Disables/Enables all rewards (this component)
		gameObject.SetActive( active );
	}
	void RefreshIcon() {
		rewardDisplay.GetComponent<Renderer>().material.SetFloat( "_CutoffX", icon.position.x );
		if ( label ) label.GetComponent<Renderer>().material.SetFloat( "_CutoffX", icon.position.x );
		if ( currencyIcon ) currencyIcon.SetActive( currencyIcon.transform.localPosition.x > icon.localPosition.x );
	}
}
