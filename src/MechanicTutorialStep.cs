/// <summary>
/// Tutorial stages in declaration order; Default is value zero, the enum's default.
/// </summary>
public enum MechanicTutorialStep
{
    Default,
    Started,
    Explained,
    FreeMechanicUsed
}
