/// <summary>
/// Steps of the customise tutorial, from inactive through finished.
/// </summary>
public enum CustomizeTutorialStep
{
    Inactive,
    Started,
    ChangedColor,
    ChangedDecal,
    Finished
}
