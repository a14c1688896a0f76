/// <summary>
/// Which wheels a car drives: rear, front or all four.
/// </summary>
public enum DriveType
{
    RWD,
    FWD,
    AWD
}
