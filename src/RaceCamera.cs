using UnityEngine;

// The chase camera: once chasing, keeps its distance to the player's follow point along the track,
// lagging at the start by the chase multiplier, which eases back to 1.
public class RaceCamera : MonoBehaviour
{
	public Transform player;
	public Transform followPoint;
	public Camera cam;
	public float followSpeed = 5f;
	public float chaseMultRegainTime = 2f;

	bool chasing;
	float chaseMult = 1f;
	float chaseTime;
	float offsetZ;

	void Awake()
	{
		if (!cam)
		{
			cam = GetComponentInChildren<Camera>();
		}
		if (!followPoint && player)
		{
			followPoint = player.Find("FollowPoint");
			if (!followPoint)
			{
				followPoint = player;
			}
		}
	}

	public bool IsActive()
	{
		return cam && cam.enabled && gameObject.activeInHierarchy;
	}

	public void StartChasing(float startChaseMult)
	{
		chasing = true;
		chaseMult = startChaseMult;
		chaseTime = 0f;
		offsetZ = transform.position.z - followPoint.position.z;
	}

	void LateUpdate()
	{
		if (!chasing)
		{
			return;
		}
		chaseTime += Time.deltaTime;
		float mult = Mathf.Lerp(chaseMult, 1f, chaseTime / chaseMultRegainTime);
		Vector3 pos = transform.position;
		pos.z = Mathf.Lerp(pos.z, followPoint.position.z + offsetZ, Mathf.Clamp01(Time.deltaTime * followSpeed * mult));
		transform.position = pos;
	}
}
