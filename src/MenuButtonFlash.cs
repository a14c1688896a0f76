/*
 * Brightens the listed sprites while a button is held by setting their material's _ColorAmp to
 * 1.3, then restores 1 on release.
 */
using UnityEngine;

public class MenuButtonFlash : MonoBehaviour {
    public SpriteRenderer[] sprites;
    public void OnPress() {
        for (int i = 0; i < sprites.Length; ++i)
        {
            sprites[i].material.SetFloat("_ColorAmp", 1.3f);
        }
    }

    public void OnRelease() {
        for (int i = 0; i < sprites.Length; ++i)
        {
            sprites[i].material.SetFloat("_ColorAmp", 1f);
        }
    }
}
