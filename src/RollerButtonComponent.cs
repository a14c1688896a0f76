/*
 * Holds a Roller reference and an input flag; Pressed, Dragged and Released have empty bodies.
 */
using UnityEngine;

public class RollerButtonComponent : MonoBehaviour {
	public Roller roller;

	public bool isInputValid = false;

	public void Pressed() {

	}

	public void Dragged( Vector2 touchDelta ) {

	}

	public void Released() {

	}
}
