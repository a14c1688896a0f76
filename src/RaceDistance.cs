/// <summary>
/// The two race lengths a replay records: Quarter is 0, Half 1.
/// </summary>
public enum RaceDistance
{
    Quarter,
    Half
}
