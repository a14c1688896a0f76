/*
 * Animates the view from one camera to another. It spawns a temporary LerpCam copy, disables the
 * source camera, and tweens the copy's field of view, rotation and position toward the target in
 * DOTween's late update. One overload uses a single tween and curve. The other runs separate
 * tweens for position/FOV and for rotation, plus a third curve that shapes the position path. When
 * done, Finish puts the source camera on the target's pose, runs the callback and destroys the
 * copy a frame later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using DG.Tweening;

public class CameraLerper : MonoBehaviour {
  Camera cam;
  Transform camTransform;
  Camera targetCam;
  Transform targetCamTransform;
  Action onComplete;
  float initialFOV;
  Vector3 initialPosition;
  Camera newCam;
  Transform newCamTransform;
  Vector3 lastPos;
  AnimationCurve easeCurve;

  void Awake() {
    // The component itself stays disabled; all animation happens in the tween callbacks.
    enabled = false;
  }

  public void StartLerping(Camera cam, Camera targetCam, float time, Action onComplete, AnimationCurve animCurve, AnimationCurve animCurve2, AnimationCurve animCurve3) {
    this.cam = cam;
    this.camTransform = cam.transform;
    CreateLerpCam(cam);

    initialFOV = cam.fieldOfView;
    initialPosition = camTransform.position;
    this.targetCam = targetCam;
    this.targetCamTransform = targetCam.transform;
    lastPos = camTransform.position;
    this.onComplete = onComplete;
    easeCurve = animCurve3;

    // Both tweens have the same duration, but only the rotation tween calls Finish.
    DOTween.To(Anim2, 0, 1, time).SetEase(animCurve).SetUpdate(UpdateType.Late);
    DOTween.To(Anim3, 0, 1, time).SetEase(animCurve2).SetUpdate(UpdateType.Late)
      .OnComplete(Finish);
  }

  public void StartLerping(Camera cam, Camera targetCam, float time, Action onComplete, AnimationCurve animCurve) {
    this.cam = cam;
    this.camTransform = cam.transform;
    CreateLerpCam(cam);

    initialFOV = cam.fieldOfView;
    initialPosition = camTransform.position;
    this.targetCam = targetCam;
    this.targetCamTransform = targetCam.transform;
    this.onComplete = onComplete;
    DOTween.To(Anim, 0, 1, time).SetEase(animCurve).SetUpdate(UpdateType.Late)
      .OnComplete(Finish);
  }

  void CreateLerpCam(Camera fromCam) {
		var go = new GameObject("LerpCam");
    this.newCam = go.AddComponent<Camera>();
    // The copy takes the source camera's settings, and the source is then disabled so the copy is
    // what renders during the move.
    newCam.CopyFrom(cam);
    newCamTransform = newCam.transform;
    newCam.enabled = false;
    newCam.enabled = true;
    cam.enabled = false;
    go.AddComponent<AudioListener>();
    go.AddComponent<GameCamera>();
    go.AddComponent<SceneAudioListener>();
  }

  void Anim(float progress) {
    // FOV and position interpolate from the values captured in StartLerping. Rotation is read from
    // the source camera transform on every step.
    newCam.fieldOfView = Helper.ULerp(initialFOV, targetCam.fieldOfView, progress);
    newCamTransform.rotation = Quaternion.Slerp(camTransform.rotation, targetCamTransform.rotation, progress);
    newCamTransform.position = Helper.ULerp(initialPosition, targetCamTransform.position, progress);
  }
  void Anim2(float progress) {
    //position calculations
    Vector3 target = targetCamTransform.position;
    //Vector3 getting moved in this frame without smoothing
    var posDelta = Vector3.Lerp(lastPos, target, easeCurve.Evaluate(progress) * progress);
    posDelta = Helper.ULerp(camTransform.position, posDelta, progress);

    //new position
    newCamTransform.position = posDelta;

    //fov calculations
    newCam.fieldOfView = Helper.ULerp(initialFOV, targetCam.fieldOfView, progress);

    //save last position
    lastPos = posDelta;
  }

  //simple rotation animation
  void Anim3(float progress) {
    newCamTransform.rotation = Quaternion.Slerp(camTransform.rotation, targetCamTransform.rotation, progress);
  }

  //gradual position smoothing
  Vector3 SmoothApproach(Vector3 pastPosition, Vector3 pastTargetPosition, Vector3 targetPosition, float speed) {
    float t = Time.deltaTime * speed;

    //speed for target
    Vector3 v = (targetPosition - pastTargetPosition) / t;

    //speed for position
    Vector3 vp = pastPosition - pastTargetPosition + v;

    //new position calculated based on speed
    return targetPosition - v + vp * Mathf.Exp(-t);
  }

    void Finish() {
      enabled = false;
      newCam.enabled = false;
      // Copies the target's FOV and pose onto the source camera so it matches where the animation
      // ended.
      cam.fieldOfView = targetCam.fieldOfView;
      camTransform.rotation = targetCamTransform.rotation;
      camTransform.position = targetCamTransform.position;
      if(onComplete != null)
        onComplete();
      // The copy's listener is switched off at once; its object is destroyed only after one more
      // frame by the coroutine.
      newCam.GetComponent<AudioListener>().enabled = false;
      StartCoroutine(WaitAFrameAndDestroy());
    }

    IEnumerator WaitAFrameAndDestroy() {
      yield return null;
      Destroy(newCam.gameObject);
    }
}
