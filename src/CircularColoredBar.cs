/*
 * Sets the four colour thresholds of the pic material's shader, mapping progress from 0 to 1 onto
 * baseStart..baseEnd. The two-value overload fixes the last two thresholds at 1.
 */
using UnityEngine;

public class CircularColoredBar : MonoBehaviour 
{
	public float baseStart;
	public float baseEnd;
	public SpriteRenderer pic;
	
	public void Set(float startProgress, float endProgress)
	{
		// For example, baseStart 0, baseEnd 0.5 and progress 0.2 and 0.6 give thresholds 0.1, 0.3,
		// 1, 1.
		Vector4 colorThresholds = new Vector4(
			Mathf.Lerp(baseStart, baseEnd, startProgress),
			Mathf.Lerp(baseStart, baseEnd, endProgress),
			1,
			1);
		// Renderer.material gives this renderer its own material instance, so other bars that
		// share the asset are not changed.
		pic.material.SetVector("_ColorThresholds", colorThresholds );
	}

	public void Set(float startProgress, float threshold1, float threshold2, float endProgress)
	{
		Vector4 colorThresholds = new Vector4(
			Mathf.Lerp(baseStart, baseEnd, startProgress),
			Mathf.Lerp(baseStart, baseEnd, threshold1),
			Mathf.Lerp(baseStart, baseEnd, threshold2),
			Mathf.Lerp(baseStart, baseEnd, endProgress));
		pic.material.SetVector("_ColorThresholds", colorThresholds );
	}

	public void SetColors(Color color1, Color color2, Color color3)
	{
		Material m = pic.material;
		m.SetColor("_Color1", color1);
		m.SetColor("_Color2", color2);
		m.SetColor("_Color3", color3);
	}
}
