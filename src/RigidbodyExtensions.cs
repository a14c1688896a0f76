/*
 * Gives a rigidbody's world-space right axis from its current rotation.
 */
using UnityEngine;

public static class RigidbodyExtensions {
	public static Vector3 GetRight( this Rigidbody rb ) {
		return rb.rotation * Vector3.right;
	}
}
