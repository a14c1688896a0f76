/*
 * Nudges a follow point along its local Z whenever the car's gear number changes, running a
 * DOTween tween from 0 to 1 over shiftTime whose progress is shaped by shiftCurve and
 * shiftAmplitude.
 */
using UnityEngine;
using DG.Tweening;

public class CarFollowPointMover : MonoBehaviour
{
	public CarHolder car;
	int lastGear;
	public Transform point;
	public float shiftTime = 0.5f;
	public float shiftAmplitude = 1;
	public float shiftSpeed = 1;
	public AnimationCurve shiftCurve;
	Tweener shiftTween;
	float lastFrameVal;
	Vector3 initialPointPosition;

	void Start(){
		if(!car){
			car = GetComponent<CarHolder>();
		}
		initialPointPosition = point.localPosition;
	}

	void Update(){
		if(car && lastGear != car.GearNum){
			AnimateForGearShift();
			lastGear = car.GearNum;
		}
	}

	void AnimateForGearShift(){
		// Kills a running shift tween so that two tweens never drive the point at once.
		if(shiftTween != null && shiftTween.IsActive()){
			shiftTween.Kill();
		}
		shiftTween = DOTween.To(AnimShift, 0, 1, shiftTime);
	}

	void AnimShift(float progress){
		float value = shiftCurve.Evaluate(progress);
		float curveVal = value * shiftAmplitude;
		// Eases toward the curve value each frame, so the offset trails the curve; a higher
		// shiftSpeed follows it more closely.
		curveVal = Mathf.Lerp(lastFrameVal, curveVal, Time.deltaTime * shiftSpeed);
		lastFrameVal = curveVal;
		// The offset is relative to the local position captured in Start.
		point.SetLocalPositionZ(initialPointPosition.z + curveVal);
	}
}
