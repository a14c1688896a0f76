/*
 * Animates one of three sprite groups (early, perfect, late) across the screen, with a burst of
 * particles. All groups share one TweenParams and must be Setup before playing, which Start does.
 * Starting one group stops the other two first, so only one animation runs at a time.
 */
using System;
using DG.Tweening;
using UnityEngine;
public class ShiftDisplay : MonoBehaviour
{
	[Serializable]
	public class TweenParams
	{
		public float startX = 1000f;
		public float initialMoveTargetX = 100f;
		public float initialMoveTime = 1f;
		public float initialMoveBlurDelay = 0.1f;
		public Ease initialMoveEase = Ease.OutSine;
		public float slowMoveTargetX = -100f;
		public float slowMoveTime = 1f;
		public Ease slowMoveEase = Ease.Linear;
		public float endMoveTime = 1f;
		public Ease endMoveEase = Ease.InSine;
	}
	[Serializable]
	public class ShiftDisplayData
	{
		public Transform group;
		public SpriteRenderer normalSprite;
		public SpriteRenderer blurredSprite;
		public Sequence seq;
		private Vector3 initialScale;
		private TweenParams tweenParams;
		public void Setup(TweenParams tweenParams)
		{
			this.tweenParams = tweenParams;
			// Captures the authored scale before Reset doubles its x, so the tweens can return to
			// it.
			initialScale = group.localScale;
			Reset();
		}
		private void SetBlurred(float blurProgress)
		{
			blurredSprite.SetSpriteAlpha(blurProgress);
			normalSprite.SetSpriteAlpha(1f - blurProgress);
		}
		private void Reset()
		{
			group.SetLocalPositionX(tweenParams.startX);
			group.localScale = new Vector3(initialScale.x * 2f, initialScale.y, initialScale.z);
			SetShine(0f);
		}
		private void SetShine(float progress)
		{
			normalSprite.material.SetFloat("_Progress", progress);
		}
		public void Play()
		{
			if (seq != null && seq.IsActive())
			{
				seq.Kill();
			}
			Reset();
			seq = DOTween.Sequence();
			seq.Append(group.DOLocalMoveX(tweenParams.initialMoveTargetX, tweenParams.initialMoveTime).SetEase(tweenParams.initialMoveEase));
			seq.Join(group.DOScale(initialScale, tweenParams.initialMoveTime).SetEase(tweenParams.initialMoveEase));
			// The unblur starts after initialMoveBlurDelay and lasts the rest of initialMoveTime,
			// so it ends together with the move; with the defaults it runs from 0.1 s to 1 s.
			seq.Join(DOTween.To(SetBlurred, 1f, 0f, tweenParams.initialMoveTime - tweenParams.initialMoveBlurDelay).SetEase(tweenParams.initialMoveEase).SetDelay(tweenParams.initialMoveBlurDelay));
			// Second phase: a slow drift to slowMoveTargetX while the shine progress goes from 0
			// to 1.
			seq.Append(group.DOLocalMoveX(tweenParams.slowMoveTargetX, tweenParams.slowMoveTime).SetEase(tweenParams.slowMoveEase));
			seq.Join(DOTween.To(SetShine, 0f, 1f, tweenParams.slowMoveTime).SetEase(Ease.Linear));
			// Third phase exits to the mirror of the start position, stretching and blurring
			// again; with the defaults the whole sequence lasts 3 s.
			seq.Append(group.DOLocalMoveX(0f - tweenParams.startX, tweenParams.endMoveTime).SetEase(tweenParams.endMoveEase));
			seq.Join(group.DOScale(new Vector3(initialScale.x * 2f, initialScale.y, initialScale.z), tweenParams.endMoveTime).SetEase(tweenParams.endMoveEase));
			seq.Join(DOTween.To(SetBlurred, 0f, 1f, tweenParams.endMoveTime).SetEase(tweenParams.endMoveEase));
		}
		public void Stop()
		{
			// Only an active sequence is killed and reset, so a group that finished its run stays
			// where the sequence left it.
			if (seq != null && seq.IsActive())
			{
				seq.Kill();
				Reset();
			}
		}
	}
	public TweenParams tweenParams;
	public ShiftDisplayData early;
	public ShiftDisplayData perfect;
	public ShiftDisplayData late;
	public ParticleSystem particles;
	public float particleTime;
	private void Start()
	{
		Setup();
	}
	public void Setup()
	{
		early.Setup(tweenParams);
		perfect.Setup(tweenParams);
		late.Setup(tweenParams);
	}
	private void Play(ShiftDisplayData displayData)
	{
		early.Stop();
		perfect.Stop();
		late.Stop();
		displayData.Play();
		particles.Clear();
		particles.Play();
		// Schedules DisableParticles after particleTime through the Reinvoke extension.
		this.Reinvoke(DisableParticles, particleTime);
	}
	public void PlayEarly()
	{
		Play(early);
	}
	public void PlayPerfect()
	{
		Play(perfect);
	}
	public void PlayLate()
	{
		Play(late);
	}
	private void DisableParticles()
	{
		particles.Stop();
	}
}
