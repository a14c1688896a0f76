/*
 * Each group's material gets the normal texture at Start and the blurred texture when SwapTexture
 * is called, which also sets swapped. The material is changed directly, so every renderer using it
 * changes with it.
 */
using UnityEngine;

public class RoadTextureSwapper : MonoBehaviour {
	[System.Serializable]
	public class TextureSwapGroup {
		public Texture2D normalTexture;
		public Texture2D blurredTexture;
		public Material mat;
	}

	public TextureSwapGroup[] groups;

	public void SwapTexture() {
		swapped = true;

		foreach( TextureSwapGroup group in groups ) {
			group.mat.mainTexture = group.blurredTexture;
		}
	}

	void Start() {
		foreach ( TextureSwapGroup group in groups ) {
			group.mat.mainTexture = group.normalTexture;
		}
	}

	public bool swapped;
}
