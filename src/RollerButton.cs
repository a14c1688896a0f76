using UnityEngine;

public class RollerButton : Touchable {
	public Roller roller;
	public MonoBehaviour control;
	public string methodToCall;

	float pressedTime;
	bool hasLeftDeadzone;
	Vector2 initialInput;

	float deadzoneLength = 100;

	void Awake() {
		deadzoneLength /= Screen.height;
		deadzoneLength *= deadzoneLength;
	}

	public override void OnTouchDown() {
		roller.Pressed( Input.mousePosition );

		// Ugly Hack to detect if touch was clicked
		initialInput = Input.mousePosition;
		pressedTime = Time.time;
		hasLeftDeadzone = false;
	}

	public override void OnTouchDrag() {
		if ( !hasLeftDeadzone ) {
			Vector2 drag = ( Vector2 )Input.mousePosition - initialInput;
			Vector2 processedDrag = new Vector2( drag.x / Screen.width, drag.y / Screen.height );
			if ( Vector2.SqrMagnitude( processedDrag ) > deadzoneLength ) {
				hasLeftDeadzone = true;
			}
		}

		roller.Dragged( Input.mousePosition );
	}

	public override void OnTouchUp() {
		// If the touch was short and stayed within the deadzone, call method
		if ( !hasLeftDeadzone && Time.time - pressedTime < 0.5f ) {
			// Invoke if control is valid
			if ( control ) {
				control.Invoke( methodToCall, 0 );
			}
		}

		roller.Released();
	}
}
