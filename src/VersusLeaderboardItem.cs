/*
 * Fills one leaderboard row with position, shortened name and points, gives the local player a
 * distinct colour and background, shows an optional underlay sprite and requests the avatar by
 * facebookId.
 */
using UnityEngine;

public class VersusLeaderboardItem : MonoBehaviour
{
    [SerializeField]
    private TextMesh posDisplay;

    [SerializeField]
    private TextMesh nameDisplay;

    [SerializeField]
    private TextMesh pointsDisplay;

    [SerializeField]
    private SpriteRenderer underlayRenderer;

    [SerializeField]
    private Renderer bgRenderer;

    public float height;

    [SerializeField]
    private Color normalColor;

    [SerializeField]
    private Color localPlayerColor;

    [SerializeField]
    private VersusAvatarFetcher avatarFetcher;

    public void Set(VersusLeaderboardPlayer leaderboardPlayer, Sprite underlaySprite = null)
    {
        // pos is zero-based, so pos 0 shows "1.".
        posDisplay.text = leaderboardPlayer.pos + 1 + ".";
        nameDisplay.text = leaderboardPlayer.name.ShortenTo(14);
        pointsDisplay.text = leaderboardPlayer.points.ToString();
        Color color = ((!leaderboardPlayer.isLocal) ? normalColor : localPlayerColor);
        posDisplay.color = color;
        nameDisplay.color = color;
        // The underlay object is shown only when a sprite is given, since a null Unity object
        // converts to false.
        underlayRenderer.gameObject.SetActive(underlaySprite);
        underlayRenderer.sprite = underlaySprite;
        bgRenderer.gameObject.SetActive(leaderboardPlayer.isLocal);
        avatarFetcher.FetchAvatar(leaderboardPlayer.facebookId);
    }

    public void SetActive(bool active)
    {
        base.gameObject.SetActive(active);
    }
}
