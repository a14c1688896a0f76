/*
 * A horizontal slider that keeps its handle's local x between minPos and maxPos, with progress as
 * the matching 0 to 1 fraction. Setting either property updates the other and moves the handle.
 * Dragging maps the touch point through the main camera into local space. Init runs lazily, so the
 * setters also work before Start, and each Refresh raises ChangedEvent.
 */
using UnityEngine;
using System;

public class MenuSlider : Touchable {

	[SerializeField]
	private float minPos;
	[SerializeField]
	private float maxPos;
	private float pos;

	private float progress;

	public event Action ChangedEvent;

	public float Pos {
		get { return pos; }
		set { SetPos(value); }
	}

	public float Progress {
		get { return progress; }
		set { SetProgress(value); }
	}

	private Camera cam;

	[SerializeField]
	private Transform sliderHandle;

	private bool initialized;

	private void Start() {
		Init();
	}

	private void Init() {
		if (!initialized) {
			InitInternal();
			Refresh();
			initialized = true;
		}
	}

	protected virtual void InitInternal() {
		cam = Camera.main;
		pos = minPos;
		progress = 0f;
	}
    
	public override void OnTouchDown() {
		base.OnTouchDown();
	}

	public override void OnTouchDrag() {
		base.OnTouchDrag();
		SetPosFromInput(Input.mousePosition);
	}

	public override void OnTouchUp() {
		base.OnTouchUp();
		SetPosFromInput(Input.mousePosition);
	}

	private void SetPos(float pos) {
		Init();
		// An equal value skips Refresh, so ChangedEvent fires here only on an actual change.
		if (this.pos != pos) {
			this.pos = pos;
			// For example, minPos -2, maxPos 2 and pos 1 give progress 0.75.
			progress = Mathf.InverseLerp(minPos, maxPos, pos);
			Refresh();
		}
	}

	private void SetProgress(float progress) {
		Init();
		if(this.progress != progress) {
			this.progress = progress;
			pos = Mathf.Lerp(minPos, maxPos, progress);
			Refresh();
		}
	}

	private void SetPosFromInput (Vector2 screenPos) {
		Vector3 worldPos = cam.ScreenToWorldPoint(screenPos);
		// Only the local x coordinate counts, and clamping keeps the handle on the track.
		pos = Mathf.Clamp(transform.InverseTransformPoint(worldPos).x, minPos, maxPos);
		progress = Mathf.InverseLerp(minPos, maxPos, pos);
		Refresh();
	}
    
	protected virtual void Refresh() {
		sliderHandle.SetLocalPositionX(pos);
		if (ChangedEvent != null) {
			ChangedEvent();
		}
	}
		
}
