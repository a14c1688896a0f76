/*
 * Fills the versus loading screen with a random hint, the stake and a badge for each racer, then
 * hides itself once the game has loaded.
 */
using UnityEngine;
using MIVEFEN.Localization;

public class VersusRaceLoader : RaceLoader
{
    [SerializeField]
    private TMLocalizedLabel tipDisplay;

    [SerializeField]
    private RacerInfoBadge playerInfo;
    [SerializeField]
    private RacerInfoBadge opponentInfo;

    [SerializeField]
    private TMProFontLabel stakeDisplay;

    public override void Setup()
    {
        base.Setup();

        // A random enabled hint is turned into a localization id by prefixing hint_.
        tipDisplay.Refresh("hint_" + GameData.instance.enabledHints.GetRandom());

        // Assumes the current race was started with VersusRaceData; the bet and both avatars come
        // from it.
        VersusRaceData versusData = Race.current.raceData as VersusRaceData;

        stakeDisplay.SetLabelText("[vers] " + versusData.betValue.ToString());

        // player
        CarParams playerCarParams = Race.current.playerCarParams;
        CarData playerCarData = CarManager.Instance.GetCar(playerCarParams.id);
        playerInfo.Set(PlayerData.Name, playerCarData.displayName, playerCarParams.Rating, playerCarData.tier);
        playerInfo.SetForMultiplayer(versusData.playerAvatarSprite);


        // opponent
        Opponent opponent = Race.current.opponent;
        // Opponent car name, rating and tier come from its own car parameters, not the player's.
        CarParams opponentCarParams = opponent.GetCarParams();
        CarData opponentCarData = CarManager.Instance.GetCar(opponentCarParams.id);
        opponentInfo.Set(opponent.Name, opponentCarData.displayName, opponentCarParams.Rating, opponentCarData.tier);
        opponentInfo.SetForMultiplayer(versusData.opponentAvatarSprite);
    }

    public override void GameLoaded()
    {
        base.GameLoaded();

        Hide();
    }
}
