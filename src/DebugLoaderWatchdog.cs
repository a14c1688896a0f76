using UnityEngine;
using UnityEngine.SceneManagement;

// Lives across scene loads while a race loader works and logs when loading takes too long.
public class DebugLoaderWatchdog : MonoBehaviour
{
	public float timeout = 30f;
	float time;
	bool reported;

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	void Update()
	{
		time += Time.unscaledDeltaTime;
		if (!reported && time > timeout)
		{
			reported = true;
			Debug.LogWarning("[" + name + "] race loading not finished after " + timeout + " s, scene: " + SceneManager.GetActiveScene().name);
		}
	}

	public void Kill()
	{
		Destroy(gameObject);
	}
}
