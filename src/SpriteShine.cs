/*
 * Loops a shine on the underlay by tweening its material's "_Progress" from 0 to 1 over `time`
 * seconds, after waiting `interval` seconds on each pass, forever; the sequence is killed on
 * destroy.
 */
using UnityEngine;
using DG.Tweening;

public class SpriteShine: MonoBehaviour {
	public SpriteRenderer underlay;

	public float time = 1f;
	public float interval = 5f;

	Sequence shineSequence;

	void Start() {
		shineSequence = DOTween.Sequence().Append(DOTween.To(Shine, 0, 1, time).SetDelay(interval)).SetLoops(-1, LoopType.Restart);
	}

	void OnDestroy() {
		if (shineSequence != null) shineSequence.Kill();
	}

	void Shine(float progress) {
		underlay.material.SetFloat("_Progress", progress);
	}
}
