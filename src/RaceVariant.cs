/// <summary>
/// The kind of a race, as a race's Variant property reports it.
/// </summary>
public enum RaceVariant
{
    Normal,
    Influence,
    Zone,
    Boss,
    Daily,
    Modified,
    Limited,
    Master,
    Brand,
    Versus,
    Tutorial,
    Debug
}
