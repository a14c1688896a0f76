/*
 * Set only the alpha of a sprite renderer's color or of a renderer's material color, keeping red,
 * green and blue.
 */
using UnityEngine;

public static class RendererExtensions
{
    public static void SetSpriteAlpha(this SpriteRenderer renderer, float alpha)
    {
        Color color = renderer.color;
        color.a = alpha;
        renderer.color = color;
    }

    public static void SetMaterialAlpha(this Renderer renderer, float alpha)
    {
        Color color = renderer.material.color;
        color.a = alpha;
        renderer.material.color = color;
    }
}
