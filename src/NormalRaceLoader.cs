/*
 * Fills the pre-race loading screen for the current race: its name, optional description, race
 * info, a random hint and the multiplayer opponent box. The screen hides itself once the game has
 * loaded.
 */
using UnityEngine;
using MIVEFEN.Localization;
using MIVEFEN.Window;

public class NormalRaceLoader : RaceLoader
{
	public MIVEFEN.Localization.TMLocalizedLabel raceNameDisplay;
	public MIVEFEN.Localization.TMLocalizedLabel descriptionDisplay;

    public RaceInfoDisplayGroup infoDisplayGroup;
    public MIVEFEN.Localization.TMLocalizedLabel tipDisplay;
    public GameObject multiplayerOpponentBox;

	public override void Setup ()
	{
		base.Setup();

		RaceData raceData = Race.current.raceData;

		raceNameDisplay.Refresh(raceData.NameId);

		// Races without a description id hide the description label instead of showing it.
		if (!string.IsNullOrEmpty(raceData.DescriptionId))
		{
			descriptionDisplay.Refresh(raceData.DescriptionId);
			descriptionDisplay.gameObject.SetActive(true);
		}
		else
		{
			descriptionDisplay.gameObject.SetActive(false);
		}

        infoDisplayGroup.SetInfo(raceData);

        tipDisplay.Refresh("hint_" + GameData.instance.enabledHints.GetRandom());

        if (MultiplayerController.CanUseMultiplayer(raceData.Variant))
        {
            ToggleMultiplayerBox(true);
            // A restarted multiplayer race replaces the description with a restart message. The
            // flag is then cleared, so the message appears only on the first load after a restart.
            if (MultiplayerController.RaceWasRestarted)
            {
                descriptionDisplay.Refresh("multiplayer_restart");
                descriptionDisplay.gameObject.SetActive(true);
                MultiplayerController.RaceWasRestarted = false;
            }
        }
        else
        {
            ToggleMultiplayerBox(false);
        }
    }

	public override void GameLoaded ()
	{
		base.GameLoaded();

        Hide();

	}

    public void ToggleMultiplayerBox(bool state)
    {
        multiplayerOpponentBox.SetActive(state);
    }
	
}
