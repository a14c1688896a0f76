/*
 * Builds one Share per ShareName from localized texts when the class is first used, and keeps them
 * in a static dictionary. Each text id is share_ plus a per-name fragment plus a field suffix.
 * Link name, description and reward texts are filled through string.Format, and the reward texts
 * are then parsed as integers. UpdateShareParameters rebuilds an existing entry with new
 * parameters.
 */
using System;
using System.Collections.Generic;
public static class ShareList
{
	public enum ShareName
	{
		ShareForFuel,
		LevelUp,
		RaceWon,
		CarBought,
		DecalBought,
		CarPhoto
	}
	public static Dictionary<ShareName, Share> shares;
	static ShareList()
	{
		shares = new Dictionary<ShareName, Share>();
		// Every ShareName is added here, so UpdateShareParameters finds each one; parameters
		// differ per share, e.g. RaceWon fills its description with four values.
		string[] array = new string[1] { "INIT_GAME_NAME" };
		string fuelRewParams = "0";
		string silverRewParams = "0";
		shares.Add(ShareName.ShareForFuel, SetNewShare(ShareName.ShareForFuel, array, null, fuelRewParams, silverRewParams));
		array = new string[1] { "99" };
		fuelRewParams = "0";
		silverRewParams = "0";
		shares.Add(ShareName.LevelUp, SetNewShare(ShareName.LevelUp, null, array, fuelRewParams, silverRewParams));
		array = new string[4] { "INIT_RACER_NAME", "99", "DUEL", "Tier 1" };
		fuelRewParams = "1";
		silverRewParams = "1";
		shares.Add(ShareName.RaceWon, SetNewShare(ShareName.RaceWon, null, array, fuelRewParams, silverRewParams));
		array = new string[2] { "CAR_NAME", "SOME_LINK" };
		fuelRewParams = "1";
		silverRewParams = "1";
		shares.Add(ShareName.CarBought, SetNewShare(ShareName.CarBought, null, array, fuelRewParams, silverRewParams));
		array = new string[1] { "CAR_NAME" };
		string[] linkNameParams = new string[1] { "SOME_LINK" };
		fuelRewParams = "1";
		silverRewParams = "1";
		shares.Add(ShareName.DecalBought, SetNewShare(ShareName.DecalBought, array, linkNameParams, fuelRewParams, silverRewParams));
		linkNameParams = new string[1] { "SOME_LINK" };
		fuelRewParams = "1";
		silverRewParams = "1";
		shares.Add(ShareName.CarPhoto, SetNewShare(ShareName.CarPhoto, null, linkNameParams, fuelRewParams, silverRewParams));
	}
	public static Share SetNewShare(ShareName shareName, string[] linkNameParams, string[] descriptionParams, string fuelRewParams, string silverRewParams)
	{
		// A value outside the enum leaves the fragment empty, giving ids such as share__caption.
		string empty = string.Empty;
		if (shareName == ShareName.ShareForFuel)
		{
			empty = "sff";
		}
		else if (shareName == ShareName.LevelUp)
		{
			empty = "levelUp";
		}
		else if (shareName == ShareName.RaceWon)
		{
			empty = "raceWon";
		}
		else if (shareName == ShareName.CarBought)
		{
			empty = "carBought";
		}
		else if (shareName == ShareName.DecalBought)
		{
			empty = "decalBought";
		}
		else if (shareName == ShareName.CarPhoto)
		{
			empty = "carPhoto";
		}
		// Fuel and silver texts are formatted with their one parameter and parsed by
		// Convert.ToInt32, which throws if the result is not an integer. The caption is passed no
		// parameters, so it still goes through string.Format, with an empty array.
		return new Share(SetText("share_" + empty + "_linkName", linkNameParams), SetText("share_" + empty + "_caption"), SetText("share_" + empty + "_description", descriptionParams), Convert.ToInt32(SetText("share_" + empty + "_fuelReward", fuelRewParams)), Convert.ToInt32(SetText("share_" + empty + "_silverReward", silverRewParams)));
	}
	public static void UpdateShareParameters(ShareName shareName, string[] linkNameParams, string[] descriptionParams, string fuelRewParams, string silverRewParams)
	{
		if (shares.ContainsKey(shareName))
		{
			shares[shareName] = SetNewShare(shareName, linkNameParams, descriptionParams, fuelRewParams, silverRewParams);
		}
	}
	private static string SetText(string id, params string[] parameters)
	{
		string text = MIVEFEN.Localization.LocalizationManager.GetText(id);
		// A null array, as from a null argument, skips formatting and returns the text unchanged.
		if (parameters != null)
		{
			return string.Format(text, parameters);
		}
		return text;
	}
}
