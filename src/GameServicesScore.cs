/// <summary>
/// Pairs a user id with that user's integer rank on a board.
/// </summary>
public class GameServicesScore
{
    public string userId;
    public int rank;
}
