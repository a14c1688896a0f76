/*
 * Shows one opponent replay in the scroll list: avatar, name, car, tier, rating and a rendered car
 * preview. Pressing it reports the replay to VersusPane.
 */
using UnityEngine;

public class VersusReplayItem : MonoBehaviour
{
    VersusPane parent;

    VersusReplay versusReplay;

    [SerializeField]
    private TextMeshBox nameDisplay;
    [SerializeField]
    private TextMesh carNameDisplay;
    [SerializeField]
    private SpriteRenderer carTierDisplay;
    [SerializeField]
    private TextMesh ratingDisplay;

    [SerializeField]
    private MenuButton button;
    [SerializeField]
    private RollerControl rollerControl;

    [SerializeField]
    private Renderer previewRenderer;
    bool isGeneratingPreview = false;
    private RenderTexture rt;

    [SerializeField]
    private VersusAvatarFetcher avatarFetcher;

    public void Setup(VersusPane parent, Roller roller)
    {
        this.parent = parent;
        this.button.roller = roller;
        this.rollerControl.roller = roller;
    }

    public void Set(VersusReplay versusReplay, bool enabled)
    {
        avatarFetcher.FetchAvatar(versusReplay.facebookId);

        // The preview is rebuilt only when the car differs from the last one shown; reusing an
        // item for the same car keeps its render texture.
        if (this.versusReplay == null || !this.versusReplay.replay.carDescriptor.IsSame(versusReplay.replay.carDescriptor))
        {
            // Runs before versusReplay is replaced, so CancelPreviewGeneration cancels the old
            // car's request, not the new one.
            if (isGeneratingPreview)
            {
                CancelPreviewGeneration();
            }
            else
            {
                ClearRT();
            }
            GeneratePreview(versusReplay.replay.carDescriptor);
        }

        SetActive(true);
        this.versusReplay = versusReplay;
        nameDisplay.SetText(versusReplay.replay.playerName);
        var carData = CarManager.Instance.GetCar(versusReplay.replay.carDescriptor.id);
        carNameDisplay.text = carData.displayName;
        carTierDisplay.sprite = MenuSprites.Instance.GetTierIcon(carData.tier);
        ratingDisplay.text = versusReplay.replay.rating.ToString();

        // Disabled replays stay visible but cannot be pressed.
        this.button.SetActive(enabled);
    }

    void GeneratePreview(CarDescriptor carDescriptor)
    {
        ClearRT();
        isGeneratingPreview = true;
        MenuControl.instance.previewGenerator.Generate(carDescriptor, PreviewGenerated);
    }
    void CancelPreviewGeneration()
    {
        MenuControl.instance.previewGenerator.CancelGenerating(versusReplay.replay.carDescriptor);
    }

    /// <summary>
    /// Stores the texture so ClearRT can release it when the car changes or the item is destroyed.
    /// </summary>
    void PreviewGenerated(RenderTexture rt)
    {
        if (previewRenderer)
        {
            previewRenderer.material.mainTexture = rt;
        }
        this.rt = rt;
        isGeneratingPreview = false;
    }

    public void SetActive(bool active)
    {
        gameObject.SetActive(active);
    }

    void ClearRT()
    {
        if (rt)
        {
            rt.Release();
            rt.DiscardContents();
            rt = null;
        }
    }

    /// <summary>
    /// Cancels any pending preview so its callback cannot reach a destroyed item, then frees the
    /// texture and avatar.
    /// </summary>
    void OnDestroy()
    {
        if (isGeneratingPreview)
        {
            CancelPreviewGeneration();
        }
        ClearRT();

        avatarFetcher.ClearAvatar();
    }

    void PressedAction()
    {
        parent.ReplayChosen(versusReplay);
    }
}
