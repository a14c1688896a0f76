/*
 * Keeps six running purchase and visit counters as static properties backed by PlayerPrefs keys. A
 * key that was never set reads as 0. Each setter calls PlayerPrefs.Save right away, so an update
 * such as TotalShopVisits++ is written to disk at once.
 */
using UnityEngine;

public class AdditionalAnalyticsData : MonoBehaviour 
{
//Custom features
	
	public static int TotalRefillsBought
	{
		get
		{
			return PlayerPrefs.GetInt("AADRefills"); 
		}
		// Whatever value the caller assigns is stored as is.
		set
		{
			PlayerPrefs.SetInt("AADRefills",value);
			PlayerPrefs.Save();
		}
	}
	public static int TotalMechanicBoosts1Bought
	{
		get
		{
			return PlayerPrefs.GetInt("AADMech1");
		}
		set
		{
			PlayerPrefs.SetInt("AADMech1",value);
			PlayerPrefs.Save();
		}
	}
	
	public static int TotalMechanicBoosts2Bought
	{
		get
		{
			return PlayerPrefs.GetInt("AADMech2");
		}
		set
		{
			PlayerPrefs.SetInt("AADMech2",value);
			PlayerPrefs.Save();
		}
	}
	
	public static int TotalMechanicBoosts3Bought
	{
		get
		{
			return PlayerPrefs.GetInt("AADMech3");
		}
		set
		{
			PlayerPrefs.SetInt("AADMech3",value);
			PlayerPrefs.Save();
		}
	}
	
	public static int TotalStarterPacksPurchases
	{
		get
		{
			return PlayerPrefs.GetInt("AADStarterPacks");
		}
		set
		{
			PlayerPrefs.SetInt("AADStarterPacks",value);
			PlayerPrefs.Save();
		}
	}
	
	public static int TotalShopVisits
	{
		get
		{
			return PlayerPrefs.GetInt("AADShopVisits");
		}
		set
		{
			PlayerPrefs.SetInt("AADShopVisits",value);
			PlayerPrefs.Save();
		}
	}
}
