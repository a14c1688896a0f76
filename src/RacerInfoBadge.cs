/*
 * Shows one racer's name, car, rating and icon on a badge, with a slide-and-fade entry. The icon
 * is either tierPic, used for tier, police, criminal and boss badges, or multiplayerPic for
 * avatars. TierPicOn and SetForMultiplayer each switch one of them on and the other off. Call
 * PrepareForAnimation to zero all alpha before StartAnimation slides and fades the parts in.
 */
using UnityEngine;
using DG.Tweening;

public class RacerInfoBadge : MonoBehaviour {
    public Transform mainBar;
    public TextMeshBox playerNameDisplay;
    public TextMesh carNameDisplay;
    public TextMesh ratingDisplay;
    public SpriteRenderer mainUnderlay;
    public SpriteRenderer tierPic;
    public SpriteRenderer multiplayerPic;
    [SerializeField] private Sprite defaultMultiSprite;
    [SerializeField] private bool animationMirrored;
    private float animTime = 0.5f;

    public void Set(string playerName, string carName, int rating, int tier) {
        playerNameDisplay.SetText(playerName);
        carNameDisplay.text = carName;
        ratingDisplay.text = rating.ToString();

        TierPicOn();
        tierPic.sprite = MenuSprites.GetTierSprite(tier);
    }

    private void TierPicOn() {
        multiplayerPic.gameObject.SetActive(false);
        tierPic.gameObject.SetActive(true);
    }

    public void SetForPolice() {
        TierPicOn();
        tierPic.sprite = MenuSprites.Instance.policeBadge;
    }

    public void SetForCriminal(int index) {
        TierPicOn();
        // index must be within MenuSprites.Instance.dailyCharacters.
        var spr = MenuSprites.Instance.dailyCharacters[index];
        tierPic.sprite = spr;
        tierPic.transform.localScale = 0.8f * Vector3.one;
    }

    public void SetForBoss(Sprite sprite) {
        TierPicOn();
        tierPic.sprite = sprite;
        tierPic.transform.localScale = 0.8f * Vector3.one;
    }

    public void SetForBoss(GameObject go) {
        TierPicOn();
        // The model becomes a child of tierPic, so SetAlpha's MeshRenderer search finds it.
        // tierPic's own renderer is hidden so only the model shows.
        go.transform.parent = tierPic.transform;
        tierPic.GetComponent<Renderer>().enabled = false;
        go.transform.localPosition = new Vector3(0, -23, 0);
        go.transform.localScale = Vector3.one * 1.87f;
    }

    public void SetForMultiplayer(Texture2D tex) {
        // A null texture falls through to defaultMultiSprite.
        SetForMultiplayer(tex ? ConvertFromTexture(tex) : null);
    }

    public void SetForMultiplayer(Sprite avatarSprite) {
        multiplayerPic.gameObject.SetActive(true);
        tierPic.gameObject.SetActive(false);

        if (avatarSprite) {
            multiplayerPic.sprite = avatarSprite;
        } else {
            multiplayerPic.sprite = defaultMultiSprite;
        }
    }

    /// <summary>
    /// Converts a Texture2D to a Unity sprite
    /// </summary>
    private Sprite ConvertFromTexture(Texture2D tex) {
        Rect rect = new Rect(0,0,tex.width, tex.height);
        // Pivot is centred at 0.75 pixels per unit, so a 150-pixel-wide texture spans 200 units.
        return Sprite.Create(tex, rect, new Vector2(0.5f, 0.5f), 0.75f);
    }

    private void SetAlpha(float alpha) {
        playerNameDisplay.display.SetAlpha(alpha);
        mainUnderlay.SetSpriteAlpha(alpha);
        carNameDisplay.SetAlpha(alpha);
        ratingDisplay.SetAlpha(alpha);
        tierPic.SetSpriteAlpha(alpha);

        // Fades a boss model attached by SetForBoss(GameObject), since it is a mesh and not a
        // sprite.
        if (tierPic.GetComponentInChildren<MeshRenderer>() != null) {
            tierPic.GetComponentInChildren<MeshRenderer>().SetMaterialAlpha(alpha);
        }

        multiplayerPic.SetSpriteAlpha(alpha);
    }

    public void PrepareForAnimation() {
        SetAlpha(0);
    }

    public void StartAnimation(float delay) {
        var tierPicPos = tierPic.transform.localPosition;
        var multiPicPos = multiplayerPic.transform.localPosition;
        // The icons start offset one way and the bar the other, then move back to their stored
        // positions. With offset 15, a tierPic at x = 100 starts at 85 and a bar at 0 starts at
        // 15; mirroring reverses both.
        float offset = animationMirrored? -15 : 15;
        tierPic.transform.SetLocalPositionX(tierPicPos.x - offset);
        multiplayerPic.transform.SetLocalPositionX(multiPicPos.x - offset);

        var mainBarPos = mainBar.localPosition;
        mainBar.SetLocalPositionX(mainBarPos.x + offset);

        var seq = DOTween.Sequence();

        // Only the icon tweens carry delay. The bar slide and the fade from 0 to 1 are joined at
        // the sequence start, each over animTime.
        seq.Append(tierPic.transform.DOLocalMoveX(tierPicPos.x, animTime).SetDelay(delay).SetEase(Ease.InOutCubic));
        seq.Join(multiplayerPic.transform.DOLocalMoveX(multiPicPos.x, animTime).SetDelay(delay).SetEase(Ease.InOutCubic));
        seq.Join(mainBar.DOLocalMoveX(mainBarPos.x, animTime).SetEase(Ease.InOutCubic));
        seq.Join(DOTween.To(SetAlpha, 0, 1, animTime));

        seq.Play();
    }

    public void SetActive(bool active) {
        gameObject.SetActive(active);
    }
}
