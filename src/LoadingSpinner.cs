/*
 * Turns its object about the z axis every frame, using Time.deltaTime so the speed does not depend
 * on frame rate.
 */
using UnityEngine;

public class LoadingSpinner : MonoBehaviour
{
	public float degreesPerSecond = 360f;

	void Update()
	{
		transform.Rotate(0f, 0f, -degreesPerSecond * Time.deltaTime);
	}
}
