/*
 * Awake registers each distinct non-null camera and shows the start camera. PlayCameras steps
 * through the intro shots for their set times, returns to the start camera and calls
 * control.IntroCamerasFinished, so control must be set before the intro ends. RaceWillStart then
 * blends into the chase camera, and the SwitchTo methods pick a finish camera.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// The race scene's cameras: intro shots, the start line, the countdown, the chase camera and the two
// finish cameras; one of them renders at a time.
public class RaceCameraControl : MonoBehaviour
{
	[Serializable]
	public class IntroShot
	{
		public Camera cam;
		public float time = 2f;
	}

	[NonSerialized]
	public RaceControl control;

	public IntroShot[] introShots = new IntroShot[0];
	public Camera startCam;
	public Vector3 startCamOffset;
	public Camera countdownCam;
	public RaceCamera mainCam;
	public float startLerpTime = 0.5f;
	public AnimationCurve startLerpCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
	public Camera endCam;
	public Camera altEndCam;
	public float altEndCamOffsetZ = 10f;

	public float endCameraDistance = 40f;
	public float endCameraDistanceDelta = 4f;
	public float endCameraSoloDistance = 20f;

	readonly List<Camera> cameras = new List<Camera>();
	Camera shown;
	Transform endTarget;
	float startChaseMult = 1f;
	bool introPlaying;
	bool altEndActive;

	void Awake()
	{
		foreach (IntroShot shot in introShots)
		{
			// Add skips null and duplicate cameras, so a camera placed in two slots is registered
			// once.
			Add(shot.cam);
		}
		Add(startCam);
		Add(countdownCam);
		Add(mainCam ? mainCam.cam : null);
		Add(endCam);
		Add(altEndCam);
		Show(startCam);
	}

	void Add(Camera cam)
	{
		if (cam && !cameras.Contains(cam))
		{
			cameras.Add(cam);
		}
	}

	void Show(Camera cam)
	{
		// A missing camera leaves whichever camera was shown before still rendering.
		if (!cam)
		{
			return;
		}
		shown = cam;
		foreach (Camera other in cameras)
		{
			other.enabled = other == cam;
		}
	}

	public void SetupStartCam(Vector3 startLinePosition)
	{
		if (startCam)
		{
			startCam.transform.position = startLinePosition + startCamOffset;
		}
	}

	public void SetupEndCam(Transform target, float finishCoord)
	{
		endTarget = target;
		if (endCam)
		{
			endCam.transform.SetLocalPositionZ(finishCoord);
		}
	}

	public void SetStartChaseMult(float mult)
	{
		startChaseMult = mult;
	}

	public void PlayCameras()
	{
		StartCoroutine(PlayIntro());
	}

	IEnumerator PlayIntro()
	{
		introPlaying = true;
		foreach (IntroShot shot in introShots)
		{
			Show(shot.cam);
			// A shot with no camera is skipped by Show but still waits its full time.
			yield return new WaitForSeconds(shot.time);
		}
		IntroFinished();
	}

	void IntroFinished()
	{
		introPlaying = false;
		Show(startCam);
		control.IntroCamerasFinished();
	}

	public void SkipIntroCams()
	{
		if (introPlaying)
		{
			// Halts every coroutine on this component. The introPlaying check ensures
			// IntroFinished, and so control.IntroCamerasFinished, runs only once.
			StopAllCoroutines();
			IntroFinished();
		}
	}

	public void CountdownStarted()
	{
		Show(countdownCam);
	}

	public void RaceWillStart()
	{
		if (!mainCam)
		{
			return;
		}
		if (shown && shown != mainCam.cam)
		{
			Camera target = mainCam.cam;
			// The CameraLerper goes on the currently shown camera's object. The chase camera is
			// enabled only when the blend completes, and the lambda captures target.
			shown.gameObject.AddComponent<CameraLerper>().StartLerping(shown, target, startLerpTime, () => Show(target), startLerpCurve);
		}
		else
		{
			Show(mainCam.cam);
		}
	}

	public void StartChasingMainCam()
	{
		if (mainCam)
		{
			mainCam.StartChasing(startChaseMult);
		}
	}

	public void SwitchToEndCam()
	{
		Show(endCam);
	}

	public void SwitchToAltEndCam()
	{
		Show(altEndCam);
		// Unity's bool conversion makes this true only when altEndCam exists, so LateUpdate never
		// moves a missing camera.
		altEndActive = altEndCam;
	}

	void LateUpdate()
	{
		if (altEndActive && endTarget)
		{
			Vector3 pos = altEndCam.transform.position;
			// Only z follows the target. The camera's x and y stay where they were.
			pos.z = endTarget.position.z + altEndCamOffsetZ;
			altEndCam.transform.position = pos;
		}
	}
}
