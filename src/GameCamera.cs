using System.Collections.Generic;
using UnityEngine;

// Marks a camera that shows the game; current is the last one enabled whose camera still renders.
public class GameCamera : MonoBehaviour
{
	static readonly List<GameCamera> enabledCameras = new List<GameCamera>();

	Camera cam;

	public static GameCamera current
	{
		get
		{
			for (int i = enabledCameras.Count - 1; i >= 0; i--)
			{
				GameCamera gc = enabledCameras[i];
				if (gc && gc.Cam && gc.Cam.enabled)
				{
					return gc;
				}
			}
			return null;
		}
	}

	Camera Cam
	{
		get
		{
			if (!cam)
			{
				cam = GetComponent<Camera>();
			}
			return cam;
		}
	}

	void OnEnable()
	{
		enabledCameras.Remove(this);
		enabledCameras.Add(this);
	}

	void OnDisable()
	{
		enabledCameras.Remove(this);
	}

	void OnDestroy()
	{
		enabledCameras.Remove(this);
	}

	public static implicit operator Camera(GameCamera gameCamera)
	{
		return gameCamera ? gameCamera.Cam : null;
	}
}
