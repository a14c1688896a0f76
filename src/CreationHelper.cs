/*
 * Static helpers that instantiate prefabs or bare components and place them. Path overloads load
 * from Resources, return null when nothing loads, and otherwise hand off to the Object overloads.
 * SpawnLocal parents the instance under an anchor and sets its local position. Spawn leaves the
 * instance unparented and sets its world position, or copies both position and rotation from a
 * spawn point.
 */
using UnityEngine;

public static class CreationHelper
{
    #region Class creation
    public static T SpawnScriptInstance<T>(Transform anchor)
        where T : Component
    {
        // Names the new GameObject after T's full type name, parents it to anchor through an
        // object initializer, then adds T.
        T res = new GameObject(typeof(T).ToString())
        {
            transform =
            {
                parent = anchor
            }
        }.AddComponent<T>();

        return res;
    }
    #endregion

    #region GameObject creation
    #region SpawnLocal
    public static GameObject SpawnLocal(Object prefab, Transform anchor, Vector3 pos = new Vector3())
    {
        GameObject gameObject = Object.Instantiate(prefab) as GameObject;

        // With a null anchor the instance stays at the scene root, so pos then acts as a world
        // position.
        if (anchor != null)
        {
            gameObject.transform.parent = anchor;
        }
        gameObject.transform.localPosition = pos;
        return gameObject;
    }

    public static GameObject SpawnLocal(string prefabPath, Transform anchor, Vector3 pos = new Vector3())
    {
        Object prefab = Resources.Load(prefabPath);

        // Unity's bool conversion is false for a missing resource, so a bad path returns null
        // instead of instantiating.
        if (!prefab)
        {
            return (null);
        }

        return (SpawnLocal(prefab, anchor, pos));
    }

    public static T SpawnLocal<T>(Object prefab, Transform anchor, Vector3 pos = new Vector3())
        where T : Component
    {
        // Returns null when the instance has no T component, but the spawned GameObject still
        // exists.
        return SpawnLocal(prefab, anchor, pos).GetComponent<T>();
    }

    public static T SpawnLocal<T>(string prefabPath, Transform anchor, Vector3 pos = new Vector3())
        where T : Component
    {
        GameObject gameObject = SpawnLocal(prefabPath, anchor, pos);
        // Checks for the null the path overload returns before asking for T.
        return gameObject ? gameObject.GetComponent<T>() : null;
    }
    #endregion

    #region Spawn
    public static T Spawn<T>(string prefabPath, Vector3 pos = new Vector3())
		where T : Component
	{
		Object prefab = Resources.Load(prefabPath);

		if (!prefab)
		{
			return null;
		}

		return Spawn<T>(prefab, pos);
	}

	public static T Spawn<T>(Object prefab, Vector3 pos = new Vector3())
		where T : Component
	{
		GameObject gameObject = Object.Instantiate(prefab) as GameObject;
		gameObject.transform.position = pos;
		return gameObject.GetComponent<T>();
	}

	public static T Spawn<T>(string prefabPath, Transform spawnPoint)
		where T : Component
	{
		Object prefab = Resources.Load(prefabPath);

		if (!prefab)
		{
			return null;
		}
		
		GameObject instance = Object.Instantiate(prefab) as GameObject;
		instance.transform.position = spawnPoint.position;
		instance.transform.rotation = spawnPoint.rotation;

		return instance.GetComponent<T>();
	}

	public static T Spawn<T>(Object prefab, Transform spawnPoint)
		where T : Component
	{
		GameObject instance = Object.Instantiate(prefab) as GameObject;
		instance.transform.position = spawnPoint.position;
		instance.transform.rotation = spawnPoint.rotation;

		return instance.GetComponent<T>();
	}
	#endregion
	#endregion
}
