/*
 * Color is a struct, so it is copied, edited and reassigned.
 */
using UnityEngine;

public static class TextMeshExtensions
{
    public static void SetAlpha(this TextMesh tm, float alpha)
    {
        Color col = tm.color;
        col.a = alpha;
        tm.color = col;
    }
}
