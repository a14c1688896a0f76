/*
 * Fills the loading screen for a boss race from Race.current. It shows the localized race name and
 * entry text, the race info, checkboxes for boss completion, a new large boss character, the name
 * and tier sprites, and tier progress. Setup hides the race button, and GameLoaded later hides the
 * loading spinner and shows the button. The number of lines in the description sets how wide the
 * text background is stretched.
 */
using UnityEngine;
using DG.Tweening;
using MIVEFEN.Localization;

public class BossRaceLoader : RaceLoader {
    public SpriteRenderer bossPic;
    public SpriteRenderer bossNamePic;
    public SpriteRenderer tierPic;
    public TMProLocalizedLabel raceNameDisplay;
    public TMProLocalizedLabel descriptionDisplay;
    public RaceInfoDisplayGroup infoDisplayGroup;
    public GameObject raceButton;
    public TierBossProgressIndicator tierProgress;
    public CheckboxGroup checkboxes;
    public Transform textBackground;
    Vector3 textBackgroundInitialScale;
    public Transform textBackgroundTriangle;
    public GameObject loadingSpinner;

    public override void Setup() {
        base.Setup();
        // Stored during Setup. SetTextContinueBackground multiplies this stored value rather than
        // the current scale, so repeated refreshes do not compound.
        textBackgroundInitialScale = textBackground.localScale;
        // Setup expects a boss race: the 'as' cast gives null for any other race data, and
        // raceData is then dereferenced below.
        BossRaceData raceData = Race.current.raceData as BossRaceData;
        // decide what to display
        raceNameDisplay.Refresh(RaceManager.Instance.GetTierData(Race.current.raceData.Tier).bossRaceGroup.MapNameId);
        descriptionDisplay.Refresh(raceData.entryTextId);
        RefreshTextContinueBackground();
        infoDisplayGroup.SetInfo(raceData);
        var bossRaces = RaceManager.Instance.GetTierData(raceData.Tier).bossRaceGroup;
        var completion = bossRaces.GetCurrentBossCompletion();
        checkboxes.Set(completion.totalSteps, completion.currentStep);

        // destroy old boss if any
        foreach(var child in bossPic.transform.GetComponentsInChildren<Transform>(true)) {
            if(child != bossPic.transform) {
                Destroy(child.gameObject);
            }
        }
        var big = Instantiate(MenuSprites.GetBigCharacterGameObject(bossRaces.MapPicId));
        var tr = big.transform;
        tr.parent = bossPic.transform;
        tr.localPosition = new Vector3(0, -42f, 0);
        tr.localScale = Vector3.one * 1.6f;
        foreach(var c in tr.GetComponentsInChildren<Transform>(true)) {
            // Every transform of the new instance, its root included, goes to the RaceLoader
            // layer, not just the top object.
            c.gameObject.layer = LayerMask.NameToLayer("RaceLoader");
        }
        bossNamePic.sprite = MenuSprites.GetCharacterNameSprite(bossRaces.MapPicId);
        tierPic.sprite = MenuSprites.GetTierSprite(raceData.Tier);
        // Stays hidden until GameLoaded.
        raceButton.SetActive(false);

        tierProgress.Setup(bossRaces.CurrentBoss, bossRaces.bossPicIds);
    }

    void RefreshTextContinueBackground() {
        // A count of zero is not used as is: SetTextContinueBackground substitutes a default and
        // asks for another refresh.
        var linesLength = descriptionDisplay.Display.GetTextInfo(descriptionDisplay.text).lineCount;
        SetTextContinueBackground(linesLength);
    }

    void SetTextContinueBackground(int lines) {
        var linesLength = lines;
        // Zero lines means the text has no measured lines yet. Five lines are assumed for now, and
        // RefreshTextContinueBackground is requested again through Reinvoke with 0.5.
        if(linesLength == 0) {
            linesLength = 5;
            this.Reinvoke(RefreshTextContinueBackground, 0.5f);
        }
        var scal = textBackgroundInitialScale;
        // Example: 3 lines give 3/6 + 0.3 = 0.8 times the initial x scale, and 5 lines give about
        // 1.13. The result is then capped at 275.
        scal.x *= linesLength/6f + 0.3f;
        scal.x = Mathf.Clamp(scal.x, 0, 275);
        textBackground.localScale = scal;
        // The triangle is placed above the background's local y by a quarter of the new x scale.
        textBackgroundTriangle.SetLocalPositionY(textBackground.localPosition.y + scal.x / 4);
    }

    public override void GameLoaded() {
        base.GameLoaded();
        loadingSpinner.SetActive(false);
        raceButton.SetActive(true);
    }
}
