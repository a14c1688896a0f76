/*
 * A single colour swatch, spawned from the ColorPickerElement prefab and tinted by setting its
 * sprite's colour.
 */
using UnityEngine;

public class ColorPickerElement : MonoBehaviour
{
    private const string PrefabPath = "Prefabs/ColorPickerElement";

    public SpriteRenderer sprite;

    public static ColorPickerElement Create()
    {
        return CreationHelper.Spawn<ColorPickerElement>(PrefabPath, default(Vector3));
    }

    public static ColorPickerElement Create(Color color)
    {
        var element = Create();
        element.SetColor(color);
        return element;
    }

    public void SetColor(Color color)
    {
        sprite.color = color;
    }
}
