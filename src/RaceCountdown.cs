/*
 * Shows a countdown by stepping through countGroups in order. Each sprite appears once the time
 * from the supplied getter reaches that group's time, and after the last one the completion
 * callback runs and the object hides itself. Play must come first; until then, and after
 * finishing, Update does nothing.
 */
using UnityEngine;
using DG.Tweening;
using System;

public class RaceCountdown : MonoBehaviour {
	[Serializable]
	public class CountGroup {
		public Sprite sprite;
		public int time;
	}

	int currentCount;
	bool finished = true;
	System.Action onCompleteAction;
	Func<int> timeGetter;

	public SpriteRenderer display;
	public CountGroup[] countGroups;

	public void Play(System.Action onComplete, Func<int> timeGetter) {
		gameObject.SetActive(true);

		currentCount = 0;
		onCompleteAction = onComplete;
		this.timeGetter = timeGetter;

		finished = false;
	}

	int GetRaceTime() {
		return timeGetter();
	}

	void Update() {
		if(!finished) {
			CountGroup currentGroup = countGroups[currentCount];
			// At most one group advances per frame, so groups with the same time show on
			// consecutive frames.
			if(currentGroup.time <= GetRaceTime()) {
				SetNewSprite(currentGroup.sprite);
				currentCount++;
				if(currentCount >= countGroups.Length) {
					Finish();
				}
			}
		}
	}

	void Finish() {
		finished = true;
		onCompleteAction();
		gameObject.SetActive(false);
	}

	public bool IsPlaying() {
		return !finished;
	}

	/// <summary>
	/// Sets the sprite, then spawns a copy that grows to double size and fades out over 0.5 s
	/// before it is destroyed.
	/// </summary>
	void SetNewSprite(Sprite sprite) {
		display.sprite = sprite;
		GameObject go = Instantiate(display.gameObject);
		go.transform.position = display.transform.position;
		go.transform.DOScale(go.transform.localScale * 2, 0.5f);

		SpriteRenderer duplicateRenderer = go.GetComponent<SpriteRenderer>();
		DOTween.To((x)=>{ duplicateRenderer.SetSpriteAlpha(x); }, 1, 0, 0.5f).OnComplete(()=>{ Destroy(go); });
	}

	string GetTag() {
		return "[RaceCountdown]";
	}
}
