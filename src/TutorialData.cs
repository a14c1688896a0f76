using System;

[Serializable]
public class TutorialData
{
    public int maxStreetRaceRetries = 2;
    public int maxPerfectRetries = 2;
    // Seconds the "shifted too early" notice stays up in the solo tutorial race.
    public float changedTooFastDuration = 2f;
    // The races the menu starts at the SoloRace and InitialOpponentRace(Lost) steps.
    public TutorialRaceData soloRace = new TutorialRaceData();
    public TutorialRaceData opponentRace = new TutorialRaceData();
}
