/// <summary>
/// States of the upgrade tutorial, numbered 0 to 6 in declaration order.
/// </summary>
public enum UpgradeTutorialStep
{
    None,
    NotStartedCompat,
    Started,
    Explained,
    Changed,
    Upgraded,
    Finished
}
