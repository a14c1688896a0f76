/*
 * Routes single-finger touches to Touchable objects. When a touch begins, a ray from the camera
 * into the layer mask, up to distance units, picks the object, which is kept until the touch ends.
 * Moves send drag events and an end or cancel sends touch-up. Multi-touch is turned off, so only
 * the first touch counts.
 */
using UnityEngine;

public class STouchSCamController : MonoBehaviour {
	Touchable touchedObject;
	public Camera cam;
	Touch touch;
	RaycastHit hit;
	Ray ray;
	public LayerMask layerMask;
	int layerMaskVal;
	public bool isTouched;

	public int distance = 100;

	void Awake() {
		Input.multiTouchEnabled = false;
		layerMaskVal = layerMask.value;
	}

	void Start() {
		// With no camera assigned, the main camera is used.
		if ( !cam ) {
			cam = Camera.main;
		}
	}

	void Update () {
		if ( Input.touchCount > 0 ) {
			touch = Input.GetTouch( 0 );

			switch( touch.phase ) {
				case TouchPhase.Began:
					ray = cam.ScreenPointToRay( touch.position );
					if ( Physics.Raycast( ray, out hit, distance, layerMaskVal ) ) {
						// Only the hit transform's own Touchable is used. A hit without one leaves
						// touchedObject null, so the later phases do nothing.
						touchedObject = hit.transform.GetComponent<Touchable>();
						if ( touchedObject != null ) {
							touchedObject.OnTouchDown();
							isTouched = true;
						}
					}
					break;
				case TouchPhase.Moved:
					if ( touchedObject != null ) {
						touchedObject.OnTouchDrag();
					}
					break;
				case TouchPhase.Canceled:
				case TouchPhase.Ended:
					if ( touchedObject != null ) {
						touchedObject.OnTouchUp();
						touchedObject = null;
						isTouched = false;
					}
					break;
			}
		}
	}

	public void Toggle( bool enable ) {
		gameObject.SetActive( enable );
		// Disabling while a touch is held sends touch-up, so the object is not left in a pressed
		// state.
		if ( !enable && touchedObject != null ) {
			touchedObject.OnTouchUp();
			touchedObject = null;
			isTouched = false;
		}
	}

	public bool IsActive() {
		return gameObject.activeSelf;
	}
}
