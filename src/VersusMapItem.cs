/*
 * Map item whose picture is switched to a grayscale shader value when grayed out.
 */
using UnityEngine;

public class VersusMapItem : MapItem
{
    [SerializeField] private SpriteRenderer pic;

    public override void SetGrayedOut(bool grayedOut)
    {
        base.SetGrayedOut(grayedOut);
        pic.material.SetFloat("_GrayscaleFactor", grayedOut ? 1 : 0);
    }
}
