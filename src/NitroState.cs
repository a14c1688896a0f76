// States of the race screen's nitro button, as NitroButton.SetState takes them.
public static class NitroState
{
	public const int Ready = 0;
	public const int Started = 1;
}
