using System;
using UnityEngine;

/// <summary>
/// Store Lightmapping data in editor to be reassigned at runtime. use in conjunction with Light Probes.
/// </summary>
public class SaveLm : MonoBehaviour {
	[Serializable] public struct LMData { //! Struct containing info about the attached MeshRenderer's lightmapping
		public int index;
		public Vector4 offset;

		public LMData(MeshRenderer r) {
			index = r.lightmapIndex;
			offset = r.lightmapScaleOffset;
		}
	}

	[SerializeField] public LMData lmdata; //! Store the info about the attached MeshRenderer's lightmapping

	public MeshRenderer rend; //! MeshRenderer component of this prefab instance
	public MeshFilter mf; //! MeshFilter component of this prefab instance

	[ContextMenu("GetData")]
	void GetData() {
		lmdata = new LMData(rend);
	}

	void Reset() {
		mf = GetComponent<MeshFilter>();
		rend = GetComponent<MeshRenderer>();
	}

	void Start () {
		SetLM(); //! Call this function on startup following a level load
	}

	/// <summary>
	/// Sets the lightmapping info back to the MeshRenderer that was stored in the editor.
	/// </summary>
	public void SetLM() {
		if(rend != null) {
			rend.lightmapIndex = lmdata.index;
			rend.lightmapScaleOffset = lmdata.offset;
		}
	}
}
