/// <summary>
/// Serializable plain record of a multiplayer opponent's id, display name and car id.
/// </summary>
[System.Serializable]
public class MultiplayerRacer
{
    public string id;
    public string name;
    public string carId;
}
