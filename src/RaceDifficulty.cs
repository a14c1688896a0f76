/// <summary>
/// Four race difficulty levels, numbered 0 to 3 in declared order.
/// </summary>
public enum RaceDifficulty
{
    Easy,
    Challenging,
    Difficult,
    Impossible
}
