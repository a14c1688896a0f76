/// <summary>
/// Converts a bool to 1 or 0, either as a number or as a string.
/// </summary>
public static class BoolExtensions
{
    public static int ToBit(this bool value)
    {
        return value ? 1 : 0;
    }

    public static string ToBitString(this bool value)
    {
        return value ? "1" : "0";
    }
}
