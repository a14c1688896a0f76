/*
 * Fills a UI box for one multiplayer racer, setting its name whenever the racer isn't null. On
 * loader screens it also shows the car name and, for Influence races, the ladder position. Loader
 * boxes pull MultiplayerController.instance.currentOpponent themselves in Start, while other boxes
 * wait for SetRacer.
 */
using MIVEFEN.Localization;
using UnityEngine;

public class MultiplayerOpponentBox : MonoBehaviour
{
    public TextMeshBox nameLabel;

    public bool isLoader;
    public TextMesh position;
    public TextMesh carName;

    public Sprite noPicSprite;
    [SerializeField] private MeshRenderer avatarDisplay;
    [SerializeField] private Texture2D avatarPlaceholderTex;

    public MultiplayerRacer racer;

    /// <summary>
    /// Leaves the label untouched when the text is empty or no TextMesh is assigned, so a null
    /// racer keeps the previous car name; otherwise the text is written shortened by ShortenTo(15).
    /// </summary>
    void SetTextProperty(TextMesh source, string property)
    {
        if (!string.IsNullOrEmpty(property) && source != null)
        {
            source.text = property.ShortenTo(15);
        }
    }

    void Start()
    {
        if (isLoader)
        {
            SetRacer(MultiplayerController.instance.currentOpponent);
        }
    }
    
    public void SetRacer(MultiplayerRacer racer)
    {
        this.racer = racer;
        if (racer != null)
        {
            nameLabel.SetText(racer.name);
        }
        
        if (isLoader)
        {
            SetTextProperty(carName, racer != null ? CarManager.Instance.GetCar(racer.carId).displayName : null);
            if (Race.current.RaceVariant == RaceVariant.Influence)
            {
                var group = RaceManager.Instance.GetTierData(Race.current.raceData.Tier).influenceRaceGroup;
                // The position counts down the influence ladder: with MaxStep 10 and CurrentStep
                // 3, the ordinal of 7 is shown.
                var currentPosition = group.MaxStep - group.CurrentStep;
                SetTextProperty(position, FormatHelper.IntToOrdinal(currentPosition));
            }
            else
            {
                position.gameObject.SetActive(false);
            }
        }
    }

    void SetAvatar(Texture2D avatarTexture)
    {
        // Unity's bool test also treats a destroyed texture as missing, so the placeholder is
        // used.
        if(avatarTexture)
        {
            avatarDisplay.material.mainTexture = avatarTexture;
        }
        else
        {
            avatarDisplay.material.mainTexture = avatarPlaceholderTex;
        }
    }
}
