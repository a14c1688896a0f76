/*
 * Sets a material's alpha, or sets red, green and blue to one gray value while keeping alpha; any
 * exception, for example from a null material, is swallowed.
 */
using UnityEngine;

public static class MaterialExtensions 
{
	public static void SetAlpha(this Material material, float newAlpha)
	{
		try
		{
			Color color = material.color;
			color.a = newAlpha;
			material.color = color;
		}
		catch
		{
		}
	}

	public static void SetGray(this Material material, float grayScale)
	{
		try
		{
			Color color = material.color;
			color.r = grayScale;
			color.g = grayScale;
			color.b = grayScale;
			material.color = color;

		}
		catch
		{
		}
	}

}
