/// <summary>
/// A single static switch, show, which starts as true.
/// </summary>
public static class DebugLangButtons
{
	public static bool show = true;
}
