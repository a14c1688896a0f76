/*
 * A popup that shows a character, either by setting pic's sprite or by spawning a character object
 * under pic.
 */
using UnityEngine;


public class CharacterPopup : Popup
{
    public SpriteRenderer pic;

    public void SetPic(string spriteName)
    {
        // GetComponentsInChildren includes pic's own transform, hence the skip; every earlier
        // spawned character is removed, so only one remains.
        foreach (var t in pic.transform.GetComponentsInChildren<Transform>(true))
        {
            if (t != pic.transform)
            {
                Destroy(t.gameObject);
            }
        }

        var g = Instantiate(MenuSprites.GetBigCharacterGameObject(spriteName));
        g.transform.parent = pic.transform;
        g.transform.localPosition = new Vector3(0f, -42f, 0f);
        g.transform.localScale = Vector3.one * 1.6f;
    }

    public void SetPic(Sprite sprite)
    {
        pic.sprite = sprite;
    }
}
