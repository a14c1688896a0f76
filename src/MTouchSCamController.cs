using System.Collections.Generic;
using UnityEngine;

// The race screen's input: STouchSCamController's camera, switch and state, with every finger sent to
// the MultiTouchable it touched, so throttle, shift and nitro can be held at once.
public class MTouchSCamController : STouchSCamController
{
	readonly Dictionary<int, MultiTouchable> touched = new Dictionary<int, MultiTouchable>();

	void Awake()
	{
		Input.multiTouchEnabled = true;
	}

	void Update()
	{
		for (int i = 0; i < Input.touchCount; i++)
		{
			Touch touch = Input.GetTouch(i);
			MultiTouchable target;
			touched.TryGetValue(touch.fingerId, out target);
			switch (touch.phase)
			{
				case TouchPhase.Began:
					RaycastHit hit;
					if (Physics.Raycast(cam.ScreenPointToRay(touch.position), out hit, distance, layerMask.value))
					{
						target = hit.transform.GetComponent<MultiTouchable>();
						if (target != null)
						{
							touched[touch.fingerId] = target;
							target.OnTouchDown(touch.position);
						}
					}
					break;
				case TouchPhase.Moved:
					if (target != null)
					{
						target.OnTouchDrag(touch.position);
					}
					break;
				case TouchPhase.Canceled:
				case TouchPhase.Ended:
					if (target != null)
					{
						touched.Remove(touch.fingerId);
						target.OnTouchUp(touch.position);
					}
					break;
			}
		}
		isTouched = touched.Count > 0;
	}

	void OnDisable()
	{
		foreach (MultiTouchable target in touched.Values)
		{
			if (target)
			{
				target.OnForceTouchUp();
			}
		}
		touched.Clear();
	}
}
