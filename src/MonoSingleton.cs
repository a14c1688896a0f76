/*
 * Generic lazily created MonoBehaviour singleton, tied to a GameObject named "." plus the type
 * name. Instance reuses an object found under that name, or creates one, adds T, runs Init and
 * marks it DontSave. Once any instance of T is destroyed, applicationIsQuitting stays true for
 * that T, and Instance returns null from then on.
 */
using UnityEngine;

public class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
{
	private static bool applicationIsQuitting;

	private static T instance;

	public static T Instance
	{
		get
		{
			if (!instance && !applicationIsQuitting)
			{
				Create();
			}
			return instance;
		}
	}

	public static bool HasInstance()
	{
		return instance;
	}

	public static void Create()
	{
		if (instance)
		{
			return;
		}
		ConnectInstanceIfExists();
		if (!instance)
		{
			GameObject gameObject = new GameObject(GetObjectName());
			instance = gameObject.AddComponent<T>();
			instance.Init();
			gameObject.hideFlags = HideFlags.DontSave;
		}
	}

	public static void ConnectInstanceIfExists()
	{
		// If an object with this name exists but has no T, instance stays null and Create makes a
		// second object with the same name.
		GameObject gameObject = GameObject.Find(GetObjectName());
		if (gameObject)
		{
			instance = gameObject.GetComponent<T>();
		}
	}

	public void SetParent(Transform parent)
	{
		if (instance)
		{
			instance.transform.parent = parent;
		}
	}

	protected virtual void Init()
	{
	}

	private static string GetName()
	{
		return typeof(T).Name;
	}

	private static string GetObjectName()
	{
		return "." + GetName();
	}

	protected static string GetTag()
	{
		return $"[{GetName()}] ";
	}

	private void OnDestroy()
	{
		OnDestroyInternal();
	}

	protected virtual void OnDestroyInternal()
	{
		applicationIsQuitting = true;
	}
}
