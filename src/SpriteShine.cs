using UnityEngine;
using DG.Tweening;

public class SpriteShine: MonoBehaviour {
	public SpriteRenderer underlay;

	public float time = 1f;
	public float interval = 5f;

	void Start() {
		DOTween.Sequence().Append(DOTween.To(Shine, 0, 1, time).SetDelay(interval)).SetLoops(-1, LoopType.Restart);
	}

	void Shine(float progress) {
		underlay.material.SetFloat("_Progress", progress);
	}
}
