/*
 * At Start, static-batches each group of GameObjects listed in the inspector under this object.
 * Each ListData entry is one group passed to StaticBatchingUtility.Combine.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MeshCollector : MonoBehaviour
{
	[Serializable]
	public class ListData
	{
		[SerializeField]
		public GameObject[] go;

		public ListData(GameObject[] gameObject)
		{
			go = gameObject;
		}
	}

	[SerializeField]
	public List<ListData> go;

	private void Start()
	{
		for (int i = 0; i < go.Count; i++)
		{
			StaticBatchingUtility.Combine(go[i].go, base.gameObject);
		}
	}

	[ContextMenu("SelectAll")]
	private void SelectAll()
	{
	}
}
