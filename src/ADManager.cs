using UnityEngine;

public class ADManager : MonoBehaviour {

	public static ADManager Instance = new ADManager ();
	public ADManager InterFace;
	public static ADManager a { get { return Instance; } }

	/// <summary>
	///     general tapjoy void, none params
	/// </summary>
	public static void ShowAD(string InterFaceName)
	{
		using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
			{
				jo.Call(InterFaceName);
			}
		}
	}
	public static void ShowAD(string InterFaceName,string ADType)
	{
		using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
			{
				jo.Call(InterFaceName, ADType);
			}
		}
	}

	/// <summary>
	///  AD show on any touch
	/// </summary>
	public static void ShowADOnAnyWhere()
	{
        ShowAD("ShowADOnAnyWhere");
    }

	public static void ShowADOnPlay()
	{
	}

	/// <summary>
	///  AD show on start button pressed
	/// </summary>
	public static void ShowADOnStart()
	{
		ShowAD("ShowADOnStart");
	}

	/// <summary>
	///  AD show on setting button pressed
	/// </summary>
	public static void ShowADOnSetting()
	{ 
		ShowAD("ShowADOnSetting");
    }

	/// <summary>
	///  AD show on pause menu opened
	/// </summary>
	public static void ShowADOnPause()
	{ 
		ShowAD("ShowADOnPause");
	}

	public static void ShowADOnBag()
	{
	}

	/// <summary>
	///  AD show on finish a race
	/// </summary>
	public static void ShowADOnFinishGame()
	{
		ADManager.ShowAD("ShowADOnFinishGame");
	}

	public static void FreeGoldAction()
	{
	}

	/// <summary>
	///  AD show on upgrade a tank pressed
	/// </summary>
	public static void UpgradeTankAction()
	{
		ShowAD("UpgradeTankAction");
	}

	/// <summary>
	///  AD show on play unlimited fuel pressed
	/// </summary>
	public static void UnlimitedFuelAction()
	{
		ShowAD("UnlimitedFuelAction");
	}

	/// <summary>
	///  AD show on show shop page
	/// </summary>
	public static void ShowADOnShop(string adtype)
	{
        ShowAD("ShowADOnShop",adtype);
	}

	public static void IAPAction()
	{
	}

	public static void ShowADOnChangeName()
	{
	}

	/// <summary>
	///  AD show to enable  customization with tapjoy ad
	/// </summary>
	public static void PayForUnlockCustomized()
	{
		GameObject.Find("PaneMain").SendMessage("UnlockCustomizeCallBack", string.Empty);
	}

	public GameObject ExitPanel;
	public void Exit_the_game()
	{
	}
	public static void Quite_the_game()
	{

	}

    // Use this for initialization
    void Start () {
		Instance = this;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
