/*
 * Adds short camera kicks when the followed car changes gear or first turns on nitro. Each kick
 * starts a 0 to 1 tween along shiftCurve in three TweenData channels: the follow point's local z,
 * the camera's local z and the camera root's local yaw. Every Update, each channel sums the values
 * of its running tweens and passes that sum times its amplitude to its setter, so overlapping
 * kicks add up. Finished tweens remove themselves from the list. Start must run first, because it
 * records the initial values and installs the setters that Tick calls.
 */
using DG.Tweening;
using JetBrains.Annotations;
using UnityEngine;

public class RaceCameraTweens : MonoBehaviour
{
	public CarHolder car;
	public RaceCamera followedCam;
	private int lastGear;

	public float shiftTime = 0.5f;
	public float shiftAmplitude = 1f;
	public float shiftSpeed = 1f;
	public float maxDistance = 10f;
	public float minDistanceFactor = 0.3f;
	public AnimationCurve shiftCurve;
	public AnimationCurve distanceCurve;
	public TweenData pointMove;
	public TweenData cameraMove;
	public TweenData cameraRootRotation;
	private float lastFrameVal;
	private Vector3 initialPointPosition;
	private float lastDistanceVal;
	private bool startedAcceptingGears;
	private bool nitroUsed;
	public float nitroFactor = 1f;
	public float closeShiftFactorRegainTime = 1f;
	public AnimationCurve closeShiftFactorRegainCurve;
	/// <summary>
	/// Driven by the regain tween and multiplied into each kick, so a kick soon after another uses
	/// the curve's early value.
	/// </summary>
	private float closeShiftFactor = 1f;
	private Tweener closeFactorRegainTween;
	public bool drawGUI;

	[System.Serializable]
	public class ValPair
	{
		public float val;
		public float lastVal;
		private float speed;
		private System.Action<ValPair> onComplete;
		public float factor = 1f;

		public void Setup(System.Action<ValPair> onComplete)
		{
			this.onComplete = onComplete;
		}

		public void Anim(float progress)
		{
			val = progress * factor;
		}

		public void Completed()
		{
			if (onComplete != null) onComplete(this);
		}
	}

	[System.Serializable]
	public class TweenData
	{
		public Transform tf;
		[System.NonSerialized] 
		public float lastFrameVal;
		[System.NonSerialized]
		public float initialVal;
		[System.NonSerialized] 
		public Tweener currentTween;
		public bool overrideVals;
		[CanBeNull] 
		public System.Action<float> setter;
		private float amplitude = 1f;
		public float overrideAmplitude = 1f;
		public bool log;
		public System.Collections.Generic.List<ValPair> vals = new System.Collections.Generic.List<ValPair>();

		public void Setup(System.Action<float> setter, float defaultAmp)
		{
			this.setter = setter;
			// Set once: overrideVals makes this channel use its own overrideAmplitude instead of
			// the shared shiftAmplitude.
			amplitude = overrideVals ? overrideAmplitude : defaultAmp;
		}

		public void StartAnim(float time, AnimationCurve curve, float factor = 1f)
		{
			var valData = new ValPair { factor = factor };
			valData.Setup(RemoveCompleted);
			vals.Add(valData);

			// The tween advances in DOTween's late update, so Tick in Update reads the values left
			// by the previous frame.
			DOTween.To(valData.Anim, 0f, 1f, time).SetEase(curve).SetUpdate(UpdateType.Late).OnComplete(valData.Completed);
		}

		public void Tick()
		{
			// setter stays null until Setup, so calling Tick before Start would throw.
			setter(GetTotalVal() * amplitude);
		}

		public float GetTotalVal()
		{
			float sum = 0f;
			foreach (var valPair in vals)
			{
				sum += valPair.val;
			}

			return sum;
		}

		private void RemoveCompleted(ValPair valPair)
		{
			vals.Remove(valPair);
		}

		/// <summary>
		/// Writes one box per running kick under the name row, then the total. With startRow 0 and
		/// two kicks they fill rows 1 and 2, and the total goes in row 3.
		/// </summary>
		public void DrawOnGUI(string name, int column, int startRow)
		{
			GUIGrid.Box(column, startRow, name);
			int valCount;
			for (valCount = 0; valCount < vals.Count; valCount++)
			{
				GUIGrid.Box(column, startRow + valCount + 1, (vals[valCount].val * amplitude).ToString("f2"));
			}

			GUIGrid.Box(column, startRow + valCount + 1, "Total:\n" + (GetTotalVal() * amplitude).ToString("f2"));
		}
	}

	private void Start ()
	{
		if (!followedCam)
		{
			followedCam = GetComponent<RaceCamera>();
		}

		if (!car)
		{
			if (followedCam)
			{
				car = followedCam.player.GetComponent<CarHolder>();
			}
		}

		if (!pointMove.tf)
		{
			pointMove.tf = car.transform.Find("FollowPoint");
		}

		// Setters add their offsets to these captured rest values, so the transforms return to
		// rest when no kick is running.
		pointMove.initialVal = pointMove.tf.localPosition.z;
		cameraMove.initialVal = cameraMove.tf.localPosition.z;
		cameraRootRotation.initialVal = cameraRootRotation.tf.localEulerAngles.y;

		pointMove.Setup(AnimMovePoint, shiftAmplitude);
		cameraMove.Setup(AnimMoveCamera, shiftAmplitude);
		cameraRootRotation.Setup(AnimRotRoot, shiftAmplitude);

		// Built once, paused and not auto-killed, so Restart can replay it after every kick.
		closeFactorRegainTween = DOTween.To(x =>
		{
			closeShiftFactor = closeShiftFactorRegainCurve.Evaluate(x);
		}, 0, 1, closeShiftFactorRegainTime);

		closeFactorRegainTween.Pause().SetAutoKill(false);
	}

	private void Update()
	{
		if (car)
		{
			// Gear tracking starts only once the camera is active, with a snapshot of the current
			// gear, so earlier gear changes cause no kick.
			if (followedCam.IsActive() && !startedAcceptingGears)
			{
				startedAcceptingGears = true;
				lastGear = car.GearNum;
			}
			// Waits until the shift has finished before kicking.
			if (lastGear != car.GearNum  && !car.IsShifting && startedAcceptingGears)
			{
				AnimateForGearShift(closeShiftFactor);
				closeFactorRegainTween.Restart();
				lastGear = car.GearNum;
			}
			// nitroUsed is never cleared in this class, so the nitro kick fires only once.
			if (!nitroUsed && car.NitroOn)
			{
				AnimateForGearShift(closeShiftFactor * nitroFactor);
				closeFactorRegainTween.Restart();
				nitroUsed = true;
			}

			pointMove.Tick();
			cameraMove.Tick();
			cameraRootRotation.Tick();
		}
	}

	private void AnimateForGearShift(float factor = 1f)
	{
		pointMove.StartAnim(shiftTime, shiftCurve, factor);
		cameraMove.StartAnim(shiftTime, shiftCurve, factor);
		cameraRootRotation.StartAnim(shiftTime, shiftCurve, factor);
	}

	private void AnimMovePoint(float val)
	{
		pointMove.tf.SetLocalPositionZ(pointMove.initialVal + val);
	}

	private void AnimMoveCamera(float val)
	{
		// Eases toward the distance factor at deltaTime times shiftSpeed. lastDistanceVal starts
		// at 0, so with a target of 1, deltaTime 0.02 and shiftSpeed 1, the first frame scales the
		// offset by just 0.02.
		float finalVal = Mathf.Lerp(lastDistanceVal, GetDistanceFactor(), Time.deltaTime * shiftSpeed);
		lastDistanceVal = finalVal;

		cameraMove.tf.SetLocalPositionZ(cameraMove.initialVal + val * finalVal);
	}

	private void AnimRotRoot(float val)
	{
		cameraRootRotation.tf.SetLocalEulerY(cameraRootRotation.initialVal + val);
	}

	/// <summary>
	/// Example: with maxDistance 10, a z gap of 5 becomes 0.5, then (0.5 + 1) / 2 = 0.75 on the
	/// curve. Gaps beyond ±10 are clamped to 0 or 1.
	/// </summary>
	private float GetDistanceFactor()
	{
		// factor goes from -1 to 1 thus we normalize by adding 1 and dividing by 2

		return distanceCurve.Evaluate(( Mathf.Clamp(cameraMove.tf.position.z - followedCam.followPoint.position.z, -maxDistance, maxDistance)/ maxDistance + 1) / 2);
	}
}
