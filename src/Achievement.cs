/*
 * Holds one achievement's id and two flags, and turns them to and from a short text form such as
 * "3.1.0" (id, unlocked, reported) joined by '.'. Label and Description look up localized text
 * keyed by the id, and fall back to a generated string when no entry exists.
 */
using System;
using System.Text;
using MIVEFEN.Localization;

[Serializable]
public class Achievement : IAppendable {

	const char SaveSeparator = '.';

	public string id;
	public bool unlocked;
	public bool reportedToServices;

	public string Label {
		get
		{
			if (LocalizationManager.Has ("achiev_label_" + id)) {
				return LocalizationManager.GetText ("achiev_label_" + id);
			} else {
				return "Achiev " + id;
			}
		}
	}

	public string Description {
		get
		{
			if (LocalizationManager.Has("achiev_desc_" + id))
			{
				return LocalizationManager.GetText("achiev_desc_" + id);
			} else
			{
				return "Achiev " + id + " desc";
			}
		}
	}
		
	public Achievement()
	{
	}

	/// <summary>
	/// A null or empty string leaves every field at its default. Otherwise the string needs at
	/// least three '.'-separated parts, and only "1" counts as true.
	/// </summary>
	public Achievement(string loadString)
	{
		if (string.IsNullOrEmpty (loadString)) {
			return;
		}

		string[] split = loadString.Split (SaveSeparator);
		id = split [0];
		unlocked = split [1] == "1";
		reportedToServices = split [2] == "1";
	}

	public StringBuilder AppendTo(StringBuilder builder) 
	{
		builder.Append (id).Append (SaveSeparator);
		builder.Append (unlocked.ToBitString ()).Append (SaveSeparator);
		builder.Append (reportedToServices.ToBitString ());
		return builder;
	}

	/// <summary>
	/// Returns true only on the call that actually unlocks, and callers use that to decide whether
	/// to save.
	/// </summary>
	public bool TryUnlocking()
	{
		if (!unlocked) {
			Unlock ();
			return true;
		}
		return false;
	}

	private void Unlock()
	{
		unlocked = true;
		TryReportToGameServices ();
	}

	public void TryReportToGameServices()
	{

	}
}
