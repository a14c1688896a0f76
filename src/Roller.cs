/*
 * Abstract base for draggable, scrolling controls. Subclasses turn drags into currentCoord and
 * speed in Dragged and place the transform in ApplyMove. Update runs only after Pressed enables
 * it. Once released, the roller coasts with friction and stops at the start or end bound.
 */
using UnityEngine;

public abstract class Roller : MonoBehaviour {
	public float start;
	public float end;
	public bool reverse;

	void Awake() {
		Init();
	}

	/// <summary>
	/// Awake calls this, and callers may call it earlier; the flag makes InternalInit run only
	/// once.
	/// </summary>
	public virtual void Init() {
		if ( !initialized ) {
			InternalInit();
			initialized = true;
		}
	}

	protected virtual void InternalInit() {
		tf = transform;
		initialPosition = tf.localPosition;

		CalcFactors();

		enabled = false;	// Update gets enabled temporarily while pressed
	}

	public virtual void Pressed( Vector2 touchPoint ) {
		enabled = true;
		isHeld = true;
		lastTouchPoint = touchPoint;
	}
	public virtual void Released() {
		isHeld = false;
	}

	void Update() {
		if ( !isHeld ) {
			// After release the coordinate advances by speed every frame and the speed shrinks to
			// 90%, so 10 becomes 9, then 8.1.
			currentCoord += speed;

			// Reaching a bound clamps the coordinate and stops all motion.
			if ( currentCoord > end ) {
				currentCoord = end;
				speed = 0;
			} else if ( currentCoord < start ) {
				currentCoord = start;
				speed = 0;
			} else {
				speed *= isHeld ? 0.75f : 0.9f;
			}
		} else {
			// While held, only the speed decays here; the subclass's Dragged moves the coordinate.
			speed *= 0.75f;

			if ( currentCoord > end ) {
				currentCoord = end;
				speed = 0;
			} else if ( currentCoord < start ) {
				currentCoord = start;
				speed = 0;
			}
		}

		ApplyMove();
	}

	public virtual void MoveToStart() {
		currentCoord = start;
		speed = 0;
		ApplyMove();
	}

	public virtual void MoveToEnd() {
		currentCoord = end;
		speed = 0;
		ApplyMove();
	}

	public float GetCurrentProgress() {
		// Returns 0 at start and 1 at end, clamped in between.
		return Mathf.InverseLerp( start, end, currentCoord );
	}

	protected Transform tf;

	// Initial Values
	protected Vector3 initialPosition;

	// Updated Values
	protected float currentCoord;
	protected float speed;
	protected bool isHeld;

	/// <summary>
	/// A lower factor gives lower sliding speed.
	/// </summary>
	public float speedFactor = 1;			// Lower Factor == Lower Sliding Speed
	protected float speedSleepTreshold = 0.005f;
	protected float normalizeFactor = 1;

	// Input Handling
	protected Vector2 lastTouchPoint;

	bool initialized;

	protected abstract void CalcFactors();
	public abstract void Dragged( Vector2 touchPoint );
	protected abstract void ApplyMove();
}
