/*
 * Animates a CircularColoredBar as a loading spinner: it rotates the object and runs a four-unit
 * timeline. The three segments fill in turn, then the first one empties, and the timeline
 * restarts.
 */
using UnityEngine;

public class CircularColoredBarSpinner : MonoBehaviour 
{
	public float speed = 1;
	private CircularColoredBar coloredBar;
	private float time = 0;
	
	void Awake()
	{
		coloredBar = GetComponent<CircularColoredBar>();
	}
	
	void Update ()
	{
		time += Time.deltaTime * speed;
		
		transform.Rotate(0f, 0f, speed * Time.deltaTime * 60f);
		
		float f = 0, f2 = 0, f3 = 0;
		
		if (time >= 0f && time < 1)
		{
			f = time;
		}
		else if (time >= 1f && time < 2)
		{
			f = 1;
			f2 = time - 1;
		}
		else if (time >= 2f && time < 3)
		{
			f = 1;
			f2 = 1;
			f3 = time - 2;
		}
		else if (time >= 3f && time < 4)
		{
			f = 1 - (time - 3);
		}
		else
		{
			// In the frame where time reaches 4, all values stay 0, which gives Set(0, 1, 1, 1)
			// before the next cycle starts.
			time = 0;
		}
		
		// Passing 1 - f makes the thresholds shrink as a segment fills; for example, time 1.5
		// gives f = 1 and f2 = 0.5, so Set(0, 0, 0.5, 1).
		coloredBar.Set(0, 1-f, 1-f2, 1-f3);
	}
}
