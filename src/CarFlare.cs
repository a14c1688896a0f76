/*
 * Fades a flare's material alpha in when nothing on layerMask lies within 40 units between it and
 * the game camera, and fades it out otherwise. A coroutine started in Start raycasts toward the
 * camera after each physics step and sets a new target alpha and fade speed only when visibility
 * changes; LateUpdate eases the material toward that target each frame. ForceVisible shows it at
 * full alpha, and when called before Start it keeps the check from starting.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class CarFlare : MonoBehaviour
{
	Transform tf;
	public LayerMask layerMask;
	int layerMaskInt;
	public int eachFrames;

	Renderer r;
	Material mat;
	Color currColor;

	int frame;

	public bool loggingEnabled;

	void Start()
	{
		Init();
		if (!forcedOn)
			this.StartCoroutine(Check);
	}
		
	private void Init()
	{
		if (!initialized)
		{
			tf = transform;
			r = GetComponent<Renderer>();
			mat = r.material;
			currColor = mat.color;
			currColor.a = 0;
			layerMaskInt = (int)layerMask;
			initialized = true;
		}
	}

	IEnumerator Check()
	{
        while (true)
		{
			yield return new WaitForFixedUpdate();

            frame++;
			
			var changed = false;
			
				{
					frame -= eachFrames;
					Vector3 pos = tf.position;
					Camera camera = GameCamera.current;

			        if (!camera)
			            continue;

					RaycastHit hitInfo;
					var hit = Physics.Raycast(pos, camera.transform.position - pos, out hitInfo, 40, layerMaskInt);
					// XOR is true only when the stored visibility disagrees with the new ray
					// result, so targets change only on transitions; hiding fades at 30, twice as
					// fast as showing.
					if (isVisible ^ !hit)
					{
						changed = true;
						isVisible = !hit;
					}
				}
			
			if (changed)
			{
				targetAlpha = isVisible ? 1 : 0;
				fadeSpeed = isVisible ? 15 : 30;
			}
		}
	}

	bool isVisible;
	bool initialized;
	bool forcedOn;
	float targetAlpha = 1;
	float fadeSpeed = 3;

	void LateUpdate()
	{
		currColor.a = Mathf.Lerp(currColor.a, targetAlpha, Time.deltaTime * fadeSpeed);
		mat.color = currColor;
	}

	public void ForceVisible()
	{
		isVisible = true;
		forcedOn = true;
		Init();
		currColor.a = 1;
		mat.color = currColor;
	}
}
