/*
 * Keeps one persistent component that handles Facebook and Twitter login, reward-paying shares,
 * friend send/ask bookkeeping, a key-code free-car promotion and a daily send task, with most of
 * its state kept in PlayerPrefs as pipe-terminated id strings such as "11|22|". Init creates the
 * instance and starts a self-rescheduling free-car check. A share goes through TryShare; if a
 * login is needed, the share is parked in currentShare and LoginSuccess calls TryShare again, and
 * a finished share reaches ShareSuccess, which pays the reward. Request results follow a different
 * path: recipient ids are merged into daily exclusion lists by UpdateRecipents, which reads
 * currReqType and currRewardType, so CreateRequest must have set them first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using TwitterKit.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Linq;
using MIVEFEN.Localization;
using DG.Tweening;
using Facebook.Unity;

public class SocialMedia : MonoBehaviour 
{
	#region PUBLIC_MEMBERS

	/// <summary>
	/// Singleton set by Init; the static callbacks below reach instance state through it, so they
	/// must not run before Init.
	/// </summary>
	public static SocialMedia instance;
	/// <summary>
	/// Starts with an empty handler so FBLoginSuccess can raise it even when nothing has
	/// subscribed.
	/// </summary>
	public static event Action FBLoggedInEvent = () => { };
	/// <summary>
	/// Has no default handler, unlike FBLoggedInEvent, so CreatePopupAlreadySentToday checks it for
	/// null before raising it.
	/// </summary>
	public static event Action<string> itemWasSend;
	
	#endregion

	#region PRIVATE_MEMBERS
	
	public Camera pictureCam;
	public Camera uiCam;
	
	private static string logTag = "[SocialMedia] ";
	

    /// <summary>
    /// The share waiting on a login round-trip. TryShare sets it; ShareSuccess, ShareFailed and
    /// LoginFailed clear it, and LoginSuccess resends it when it is still set.
    /// </summary>
    private static Share currentShare;
    private static Share.ShareType photoShareType;

    public static string currentTwPhotoFileName;

	//Facebook
	public List<string> fuelRequestIds;
	public List<string> powerBoostsRequestIds;
	public List<string> fuelAskIds;
	public List<string> powerBoostsAskIds;
	
	public List<string> fbDonorsIds;
	public List<string> fbRequesterIds;
	public List<string> receivedKeys;
	
	public List<string> addedDonors;
	public List<string> addedRequesters;

	/// <summary>
	/// Next vertical slot index for spawned player boxes; InitReturnData resets it to 0 after it
	/// destroys the old boxes.
	/// </summary>
	private int playerBoxSlot = 0;

	public int donorsCnt;
	public int requestersCnt;

	private static bool isSocialPromoActive = true;

	private DateTime refDateTime;
	private DateTime currDateTime;
	private DateTime timeToEnd;
	private long currTimeLong;

	private static bool checkAskPopups = false;

	public int donorFuelCnt;
	public int donorPbCnt;
	public bool isClaimingKeyCode = false;

	private static int responsesPassed = 0;
	
	#endregion

	#region PUBLIC_METHODS

	public static string shareLink = "https://www.facebook.com/examplegame";
		
//		Facebook Paramatters

	public static string pictureUrl = "http://social.example/images/fb_logo.png";

	/// <summary>
	/// True from TryShare until the share succeeds or fails. ShareSuccess uses it to tell a share
	/// result (pay a reward) from a request-dialog result (record recipients).
	/// </summary>
	public static bool isSharing;
	/// <summary>
	/// Callback to run after a successful login, but only when no share is pending. LoginSuccess
	/// and LoginFailed clear it.
	/// </summary>
	private Action afterSignAction;

	public bool isFbLoggingIn;
	public bool isRefreshingFBUserInfo;
	public bool isFBUserInfoCurrent;

	public string fbId;
	public string fbName;

	public int prevFuelCnt;
	public int prevPowerBoostCnt;

	/// <summary>
	/// Remembered by CreateRequest so that UpdateRecipents can pick the matching PlayerPrefs keys
	/// and popup branch when the result comes back.
	/// </summary>
	private RequestType currReqType;
	private RewardType currRewardType;

	/// <summary>
	/// Kept in PlayerPrefs as 0 or 1 under IsTwitterFollowedKey, so it survives restarts. The
	/// setter saves straight away.
	/// </summary>
	public bool IsTwitterFollowed 
	{
        get { return PlayerPrefs.GetInt(IsTwitterFollowedKey, 0) == 1; }
        set
        {
			PlayerPrefs.SetInt(IsTwitterFollowedKey, value == false ? 0 : 1);
			PlayerPrefs.Save();
        }
    }

	#endregion
	#region TWITTER

	/// <summary>
	/// Guards LoginToTwitter against starting a second guest login while one is still running.
	/// </summary>
	private bool IsTwitterLoggingIn;
	private TwitterSession twitterSession;
	/// <summary>
	/// Appended in this order by TryShare until the 140-character budget runs out, so later tags
	/// are dropped first.
	/// </summary>
	private static readonly string[] twitterHashtags = { "#Games", "#Free", "#Racing" };

	#endregion

	#region STATIC_METHODS

	/// <summary>
	/// The order matters here. instance is assigned before SocialMediaRewardChecker.Init gets its
	/// gameObject, and the id lists are created before the deleter and reward checker start.
	/// CAN_ADD_DONOR is reset to 0 on every start. CheckFreeCar then begins its 5-second polling
	/// loop, and a valid Facebook session runs the login-success path at once.
	/// </summary>
	public static void Init() 
	{
		SocialMedia socialMediaInstane = CreationHelper.SpawnScriptInstance<SocialMedia>(PersistentAnchor.Get());
		socialMediaInstane.name = "SocialMedia";
		instance = socialMediaInstane;
		SocialMediaDeleter.Init();
		SocialMediaRewardChecker.Init(instance.gameObject);
		
		instance.fuelRequestIds = new List<string>();
		instance.powerBoostsRequestIds = new List<string>();
		instance.fuelAskIds = new List<string>();
		instance.powerBoostsAskIds = new List<string>();
		instance.fbDonorsIds = new List<string>();
		instance.fbRequesterIds = new List<string>();
		instance.receivedKeys = new List<string>();

		PlayerPrefs.SetInt("CAN_ADD_DONOR", 0);
		PlayerPrefs.Save();
		
		SocialMediaDeleter.CheckRequestsToDelete();
		SocialMediaRewardChecker.instance.StartCheck();

		instance.CheckFreeCar();

		if (instance.IsFbSessionValid()) 
			FBLoginSuccess();
		
		instance.InitFreeCarIndicator();
	}

	/// <summary>
	/// Sets dailyFreeCarNotifOnce to false only while deferred key-code asks are stored, which lets
	/// IsNewFreeCarNotif report true. When none are stored, it also switches off the send-to-friend
	/// indicator.
	/// </summary>
	public void InitFreeCarIndicator()
	{
		dailyFreeCarNotifOnce = true;

		if (HasPendingKeyCodesRequests())
			dailyFreeCarNotifOnce = false;
		else
			SocialPromotion.sendToFriendIndicatorState = false;
	}

	/// <summary>
	/// The stored string is pipe-terminated, so Split always leaves an empty last entry. An empty
	/// store splits to [""] and returns false.
	/// </summary>
	bool HasPendingKeyCodesRequests()
	{
		string askLaterKeyCodesString = PlayerPrefs.GetString("ASK_KC_LATER", string.Empty);
		string[] askUserIds = askLaterKeyCodesString.Split('|');
		for (int i = 0; i < askUserIds.Length; i++)
			if (!string.IsNullOrEmpty(askUserIds[i]))
				return true;
		return false;
	}

	/// <summary>
	/// Clears the old boxes, sets the scroll range from the stored Donors or Requesters list, and
	/// adds any new ids to the matching added list. Nothing is removed from those lists here, so
	/// they only grow.
	/// </summary>
	public void InitReturnData(GameObject playerBoxesParent, PlayerBoxRoller playerBoxRoller, bool isReqs = false) 
	{
		Transform[] ts = playerBoxesParent.GetComponentsInChildren<Transform>();
		
		for(int i = 0; i < ts.Length; i++)
		{
			// GetComponentsInChildren also returns the parent's own transform, so that one is
			// skipped to keep the container alive.
			if (ts[i] != playerBoxesParent.transform)	
			{
				GameObject.Destroy(ts[i].gameObject);
			}
		}
		
		playerBoxSlot = 0;
		string playerListRequestKey = "Donors";
		if (isReqs)
			playerListRequestKey = "Requesters";
		
		string savedDataForRequest = PlayerPrefs.GetString(playerListRequestKey, string.Empty);
		if (addedDonors == null) 	addedDonors = new List<string>();
		if (addedRequesters == null) 	addedRequesters = new List<string>();
		
		if (!string.IsNullOrEmpty(savedDataForRequest))
		{
			float lbBoxYOffset = -136.6f;
			string[] donorList =  savedDataForRequest.Split('|');
			
			// Length counts the trailing empty entry. For "a|b|c|d|e|" Length is 6, so end = -100
			// - (-136.6 * 4) = 446.4. Four or fewer entries make end equal start, so the list does
			// not scroll.
			if (donorList.Length <= 4)
				playerBoxRoller.end = playerBoxRoller.start;
			else
				playerBoxRoller.end = -100f - lbBoxYOffset * (donorList.Length-2);
			
			playerBoxRoller.MoveToStart();
			for (int i=0; i<donorList.Length; i++)
			{
				if (!string.IsNullOrEmpty(donorList[i]))
				{
					if (isReqs)
					{
						if (!addedRequesters.Contains(donorList[i]))
						{
							addedRequesters.Add(donorList[i]);
						}
					}
					else
					{
						if (!addedDonors.Contains(donorList[i]))
						{
							addedDonors.Add(donorList[i]);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Counts the stored key ids. With at least 3 and the free car unclaimed, it shows the claim
	/// popup once it is safe to do so (menu scene, no popup open, tutorial done, no claim in
	/// progress). In every other case it calls itself again in 5 seconds. After the popup is shown
	/// the loop stops; it keeps polling even after the car is claimed.
	/// </summary>
	void CheckFreeCar()
	{
		string previouslySavedKeysFirst = PlayerPrefs.GetString("KC_IDS", string.Empty);
		int receivedKeysCount = 0;
		if (!string.IsNullOrEmpty(previouslySavedKeysFirst))
		{
			string[] idsFirst = previouslySavedKeysFirst.Split('|');
			for (int i=0; i<idsFirst.Length; i++)
			{
				if (!string.IsNullOrEmpty(idsFirst[i]))
				{
					receivedKeysCount++;
				}			
			}
		}
		if (!SocialPromotion.IsFreeCarClaimed() && receivedKeysCount >= 3)
		{
			if (SceneManager.GetActiveScene().name == "Menu" && !PopupManager.HasActivePopups() && TutorialManager.Instance.IsDone() && !isClaimingKeyCode)
			{
				Popup popup = PopupManager.GetCleanPopup();
				popup.Init(TryShowPromotionWindow);
				popup.HideLabel();
				string newMessage = LocalizationManager.GetText("fc_ppup_succ_6");
				popup.SetBodyExplicit(newMessage);
				popup.SetButtons(new PopupButtonParams(PopupButton.Variant.Green, TryShowPromotionWindow, true, "fc_face_btn_3"));
			}
			else
			{
				// Invoke finds the method by its name string, so renaming CheckFreeCar silently
				// ends the loop.
				Invoke("CheckFreeCar", 5f);
			}
		}
		else
		{
			Invoke("CheckFreeCar", 5f);
		}
	}

	//Facebook Login

	public void RefreshFBUserInfo(Action completionEvent = null)
	{
		isRefreshingFBUserInfo = true;
		isFBUserInfoCurrent = false;
		// A failed call passes null, which FBUserInfoReceived treats as "info not current".
		FB.API("/me?fields=id,name", HttpMethod.GET, result => FBUserInfoReceived(string.IsNullOrEmpty(result.Error) ? JsonUtility.FromJson<FacebookUserInfo>(result.RawResult) : null));
	}
	
	/// <summary>
	/// JsonUtility fills these fields by name, so they must match the "id" and "name" keys asked
	/// for in the Graph query.
	/// </summary>
	class FacebookUserInfo
	{
		public string id;
		public string name;
	}

	void FBUserInfoReceived(SocialMedia.FacebookUserInfo result)
	{
		if (result != null)
		{
			fbId = result.id;
			fbName = result.name;
			
			isFBUserInfoCurrent = true;
			
			// Takes the Facebook name only while the player still has the default name, so a name
			// the player chose is never overwritten.
			if (PlayerData.Name == "Player")
			{
				PlayerData.SetName(instance.fbName);
			}
		}
		else
		{
			isFBUserInfoCurrent = false;
		}
		isRefreshingFBUserInfo = false;
	}

	/// <summary>
	/// Stores the share and its type first, so that a login started from here can resume it through
	/// LoginSuccess. For Twitter, a tweet is composed only once a session exists and only for the
	/// fuel, level-up and race-won shares.
	/// </summary>
	public static void TryShare(Share share, Share.ShareType shareType) 
	{
		currentShare = share;
		share.shareType = shareType;
		isSharing = true;
		
		if (share.shareType == Share.ShareType.Facebook)
		{		
			if (!instance.IsFbSessionValid())
			{
				LoginToFb(null);
			}
		}
		else if (share.shareType == Share.ShareType.Twitter)
		{
			if (!instance.IsTwitterLoggedIn())
			{
				LoginToTwitter(null);
			}
			else
			{
				if (share == ShareList.shares[ShareList.ShareName.ShareForFuel] || share == ShareList.shares[ShareList.ShareName.LevelUp] || share == ShareList.shares[ShareList.ShareName.RaceWon])
				{
					// The current time is appended to the status text.
					var message = share.twParameters["status"] + " " + DateTime.Now;
					var hashtags = new List<string>();
					int maxLength = 140;
					// Example: a 120-character message starts at 124. "#Games" plus a space brings
					// it to 131 and "#Free" plus a space to 137. "#Racing" (7, with no space
					// because it is last) would make 144, which is over 140, so only two tags are
					// sent.
					int hashLength = 4; //4 is for the broken link when message is too short
					int totalLength = message.Length + hashLength;
					for (int i = 0; i < twitterHashtags.Length; i++)
					{
						var tag = twitterHashtags[i];
						int addLength = tag.Length;
						//space
						if (i < twitterHashtags.Length - 1)
						{
							addLength++;
						}
						if (totalLength + addLength > maxLength)
						{
							//can't add
							break;
						}
						hashtags.Add(tag);
						totalLength += addLength;
					}
					instance.twitterSession.ComposeWithTweetCompositionCancelButton(null, message, hashtags.ToArray(), TwitterShareSuccess, TwitterShareFailed, TwitterShareCancelled);
				}
			}
		}
	}

	static void TwitterShareSuccess(string s)
	{
		ShareSuccess(s);
	}

	static void TwitterShareFailed(ApiError apiError)
	{
		ShareFailed(apiError.message);
	}

	static void TwitterShareCancelled()
	{
		ShareFailed("Cancelled");
	}

	/// <summary>
	/// On the share path, Facebook pays premium and cash from the share's Fuel and Silver reward
	/// entries. Twitter pays 1 fuel, records the tweet time that TweetForFuel's 12-hour gate reads,
	/// and shows a confirmation. Without a share in progress, a non-empty url is treated as a
	/// request-dialog result and goes to UpdateExcludedRecipents. isSharing is cleared in every
	/// case.
	/// </summary>
	static void ShareSuccess(string url)
	{
		if (isSharing)
		{
			if (currentShare != null)
			{
				if (currentShare.shareType == Share.ShareType.Facebook)
				{
					PlayerData.AddCurrency(CurrencyType.Premium, currentShare.reward[Share.RewardType.Fuel]);
					PlayerData.AddCurrency(CurrencyType.Cash, currentShare.reward[Share.RewardType.Silver]);
				}
				else if (currentShare.shareType == Share.ShareType.Twitter)
				{
					PlayerData.AddFuel(1);
					instance.SaveTweetTime();
					Popup popup = PopupManager.GetCleanPopup();
					popup.Init();
					popup.SetLabel("popup_iap_label");
					popup.SetBody("popup_iap", new string[] { "1", LocalizationManager.GetText("mb_mc_fuel_ab") });
					popup.SetButtons(new PopupButtonParams(PopupButton.Variant.Green, null, true, "popup_ok"));
					
					// Refreshes the mechanic pane only when it is shown, so the fuel count there
					// stays current.
					if (MenuControl.instance != null && MenuControl.instance.mechanicPane.isActiveAndEnabled) 
						MenuControl.instance.mechanicPane.Refresh();
				}
			}
			
			currentShare = null;
		}
		else
		{
			if (!String.IsNullOrEmpty(url))
			{
				instance.UpdateExcludedRecipents(url);
			}
		}
		
		isSharing = false;
	}
	
	static void ShareFailed(string error) 
	{
		currentShare = null;
		isSharing = false;
	}
	
	/// <summary>
	/// Splitting an empty id string gives [""], so isCorrect stays false and itemWasSend is raised
	/// with the url. Any non-empty id, meaning a recipient already reached today, suppresses the
	/// event.
	/// </summary>
	void CreatePopupAlreadySentToday(string excludedIds, bool isFromDonors, string url)
	{
		responsesPassed = 0;
		string[] excludedIdsParts = excludedIds.Split('|');
		List<string> excludedNames = new List<string>();
		
		bool isCorrect = false;
		for (int i=0; i < excludedIdsParts.Length; i++)
		{
			if (!string.IsNullOrEmpty(excludedIdsParts[i]))
			{
				isCorrect = true;
			}
		}
		
		if (itemWasSend != null && !isCorrect)
		{
			itemWasSend(url);
		}
	}
	
	void TryShowAlreadySentPopup(int recipentsCnt, List<string> excludedNames, bool isFromDonors)
	{
		if (responsesPassed < recipentsCnt)
			return;
		
		if (TutorialManager.Instance.IsDone() && !PopupManager.HasActivePopups())
		{
			string excludedString = string.Empty;
			
			foreach(string friend in excludedNames)
			{
				excludedString += friend+",";
			}
			excludedString = excludedString.Substring(0, excludedString.Length - 1);
			
			Popup popup = PopupManager.GetCleanPopup();
			popup.Init();
			popup.HideLabel();
			string[] timeValues = MenuControl.instance.socialRewardsPane.timeUntilDailyEnd.text.Split(':');
			
			if (currRewardType == RewardType.RewardKeyCode)
			{
				if (currReqType == RequestType.Send)
					popup.SetBody("key_already_sent", excludedString);
				else if (isFromDonors == false)
					popup.SetBody("already_received_key", excludedString);
				else
					popup.SetBody("request_already_sent", excludedString);
				
				popup.SetButtons(new PopupButtonParams(PopupButton.Variant.Green, null, true, "popup_ok"));
			}
			else 
			{
				if (currReqType == RequestType.Send)
					popup.SetBody("limit_reach_send", excludedString, timeValues[0], timeValues[1]);
				else if ((isFromDonors))
				{
					if (currRewardType == RewardType.Fuel)
						popup.SetBody("already_received_fuel", excludedString);
					else
						popup.SetBody("already_received_boost", excludedString);
				}
				else
					popup.SetBody("limit_reach_request", excludedString, timeValues[0], timeValues[1]);
				popup.SetButtons(new PopupButtonParams(PopupButton.Variant.Green, null, true, "popup_ok"));
			}
		}
	}
	
	/// <summary>
	/// Builds the same pipe-terminated form from a list and passes it as the url argument, so the
	/// url.Contains check in UpdateRecipents sees the listed ids.
	/// </summary>
	void UpdateExcludedRecipents(List<string> recipents)
	{
		string recipentsString = string.Empty;
		foreach(string id in recipents)
			recipentsString += id + "|";
		
		UpdateRecipents(recipents, recipentsString);
	}
	
	/// <summary>
	/// Pulls recipient ids from the dialog result. For example, "to%5B0%5D=123&amp;to%5B1%5D=456"
	/// is unescaped to "to[0]=123&amp;to[1]=456", which yields ["123","456"]. The raw url is passed
	/// on so that UpdateRecipents can check donor ids against it.
	/// </summary>
	void UpdateExcludedRecipents(string url)
	{
		string res = @"to\[\d*\]=(?<id>\d*)";
		List<string> excludedIdsParsed = new List<string>();
		string toReplace = Uri.UnescapeDataString(url);
		MatchCollection resIds = Regex.Matches(toReplace, res);
		foreach (Match match in resIds)
		{
			excludedIdsParsed.Add(match.Groups["id"].Value);
		}
		UpdateRecipents(excludedIdsParsed, url);
	}
	
	/// <summary>
	/// Picks the send or ask exclusion key, using the key-code variants for RewardKeyCode. It adds
	/// unseen ids to the stored list and collects the ids already there. Each new Send recipient
	/// counts toward the daily task. Ids are matched by string containment within the pipe-joined
	/// strings, not by exact entry.
	/// </summary>
	void UpdateRecipents(List<string> peopleList, string url)
	{
		string excludedSendRecipents = "EXCLUDED_SEND_IDS";
		string excludedAskRecipents = "EXCLUDED_ASK_IDS";
		
		if (currRewardType == RewardType.RewardKeyCode)
		{
			excludedSendRecipents = "EXCLUDED_SEND_KC_IDS";
			excludedAskRecipents = "EXCLUDED_ASK_KC_IDS";
		}
		
		string excludedRecipents = PlayerPrefs.GetString(excludedSendRecipents, string.Empty);
		if (currReqType == RequestType.AskFor)
			excludedRecipents = PlayerPrefs.GetString(excludedAskRecipents, string.Empty);
		
		string nonExcludedRecipents = string.Empty;
		foreach(string id in peopleList)
		{
			if (!excludedRecipents.Contains(id))
			{
				excludedRecipents += id + "|";
				if (currReqType == RequestType.Send)
					instance.DailySenderAdd();
			}
			else
			{
				nonExcludedRecipents += id + "|";
			}
		}
		
		bool isFromDonors = false;
		
		// For fuel and boost rewards, donors who were not picked in this dialog are also counted
		// as already handled, and isFromDonors is set.
		if (currRewardType != RewardType.RewardKeyCode)
		{
			foreach(string id in fbDonorsIds)
			{
				if (!nonExcludedRecipents.Contains(id) && !url.Contains(id))
				{
					nonExcludedRecipents += id + "|";
					isFromDonors = true;
				}
			}
		}
		else if (currReqType == RequestType.AskFor)
		{
			string ids = PlayerPrefs.GetString("KC_IDS", string.Empty);
			string[] parts =  ids.Split('|');
			foreach(string id in parts)
			{
				if (!string.IsNullOrEmpty(id))
				{
					if (!nonExcludedRecipents.Contains(id))
						nonExcludedRecipents += id + "|";
				}
			}
		}
		
		// Only the list chosen by currReqType is written back. The other list and the
		// key-code/non-key-code counterpart stay untouched.
		if (currReqType == RequestType.Send)
			PlayerPrefs.SetString(excludedSendRecipents, excludedRecipents);
		else
			PlayerPrefs.SetString(excludedAskRecipents, excludedRecipents);
		
		PlayerPrefs.Save();
		
		string excludedIds = string.Empty;
		
		// For Send, reports the stored ids that were already present. For AskFor, reports only
		// those that are also known donors.
		if (currReqType == RequestType.Send)
		{
			string[] parts =  excludedRecipents.Split('|');
			foreach(string id in parts)
			{
				if (nonExcludedRecipents.Contains(id) && !string.IsNullOrEmpty(id))
				{
					excludedIds += id + "|";
				}
			}
		}
		else if (currReqType == RequestType.AskFor)
		{
			
			string[] parts =  excludedRecipents.Split('|');
			foreach(string id in parts)
			{
				if (nonExcludedRecipents.Contains(id) && !string.IsNullOrEmpty(id))
				{
					if (fbDonorsIds.Contains(id))
					{
						excludedIds += id + "|";
					}
				}
			}
		}
		
		CreatePopupAlreadySentToday(excludedIds, isFromDonors, url);
	}

	/// <summary>
	/// Loads the user's profile, resumes any pending share or after-login action, and raises
	/// FBLoggedInEvent. The Facebook login reward is paid only once, guarded by
	/// PlayerData.ReceivedRewardForFacebook.
	/// </summary>
	static void FBLoginSuccess()
	{
		instance.RefreshFBUserInfo();
		LoginSuccess();
		FBLoggedInEvent();
		
		if (PlayerData.ReceivedRewardForFacebook == false)
		{
			PlayerData.AddCurrency(CurrencyType.Premium, GameData.instance.facebookLoginReward);
			PlayerData.SetReceivedFacebookReward(true);
		}
	}

	static void FbLoginFailed(string error)
	{
		LoginFailed(error);
	}

	//Twitter Login

	static void TwitterLoginSuccess(TwitterSession session)
	{
		instance.IsTwitterLoggingIn = false;
		instance.twitterSession = session;
		LoginSuccess();
	}

	static void TwitterLoginFailed(ApiError apiError)
	{
		instance.IsTwitterLoggingIn = false;
		LoginFailed(apiError.message);
	}

	//General Login

	static void LoginSuccess()
	{
		if (currentShare != null)
		{
			TryShare(currentShare, currentShare.shareType);
		}
		
		
		if (instance.afterSignAction != null && currentShare == null)
		{
			instance.afterSignAction();
		}
		
		instance.afterSignAction = null;
	}

	/// <summary>
	/// Drops both the pending share and the after-login action, so a later successful login does
	/// not replay them.
	/// </summary>
	static void LoginFailed(string error)
	{
		currentShare = null;
		instance.afterSignAction = null;
	}

	/// <summary>
	/// Stores the callback before the login starts, because the SDK result arrives asynchronously.
	/// Only the email read permission is asked for. isFbLoggingIn is cleared in the callback before
	/// success or failure handling runs.
	/// </summary>
	public static void LoginToFb(Action afterSignInAction = null)
	{
		instance.isFbLoggingIn = true;
		instance.afterSignAction = afterSignInAction;
		var permissions = new[] { "email", };
		FB.LogInWithReadPermissions(permissions, result =>
		{
			instance.isFbLoggingIn = false;
			if (string.IsNullOrEmpty(result.Error)) FBLoginSuccess(); else FbLoginFailed(result.Error);
		});
	}

	public static void LoginToTwitter(Action afterSignInAction)
	{
		if (!instance.IsTwitterLoggingIn)
		{
			instance.IsTwitterLoggingIn = true;

			TwitterCore.LogInGuest(TwitterLoginSuccess, TwitterLoginFailed);
		}
	}

	string GetObjectId(object response)
	{
		IDictionary dict = response as IDictionary;
		string id = dict["id"] as string;
		return id;
	}
	
	/// <summary>
	/// Stores the request and reward types for UpdateRecipents, then builds the dialog title from
	/// action and reward. For example, AskFor with PowerBoost gives "ASK|PB", and Send with Fuel
	/// gives "SEND|FUEL".
	/// </summary>
	public void CreateRequest(RequestType requestType, RewardType rewardType, bool userOwned = false, string recipent = null, string excludedRecipents = null)
	{
		string pictureUrl = String.Empty;
		string actionType = "send";
		string details = "Select to SEND";
		string title = "SEND";
		
		currReqType = requestType;
		currRewardType = rewardType;
		
		if (requestType == RequestType.AskFor)
		{
			actionType = "askfor";
			details = "Select to ASK";
			title = "ASK";
		}
		
		if (rewardType == RewardType.PowerBoost)
			title += "|PB";
		else if (rewardType == RewardType.RewardKeyCode)
			title += "|KC";
		else
			title += "|FUEL";
		
		ShowDialog("Top Speed", details, title, actionType, pictureUrl, recipent, excludedRecipents);
	}
	
	void ShowDialog(string message, string title, string data, string actionType, string objectId, string recipent, string excludedRecipents)
	{
		string[] to = string.IsNullOrEmpty(recipent) ? null : recipent.Split(',');
	}
	
	/// <summary>
	/// Rebuilds the stored list without the id, keeping the pipe-terminated form. "11|22|33|" minus
	/// 22 becomes "11|33|". The in-memory donor or requester list is then updated to match.
	/// </summary>
	public static void RemoveFromPlayerList(string playerId, bool isRequester)
	{
		string playerListRequestKey = "Donors";
		if (isRequester)
			playerListRequestKey = "Requesters";
		
		string savedDataForRequest = PlayerPrefs.GetString(playerListRequestKey, string.Empty);
		if (savedDataForRequest.Contains(playerId))
		{
			savedDataForRequest = string.Concat(savedDataForRequest.Split('|').Where(id => !string.IsNullOrEmpty(id) && id != playerId).Select(id => id + "|").ToArray());
		}
		PlayerPrefs.SetString(playerListRequestKey, savedDataForRequest);
		PlayerPrefs.Save();
		
		if (isRequester)
			instance.fbRequesterIds.Remove(playerId);
		else
			instance.fbDonorsIds.Remove(playerId);
	}
	
	public void CreatePopupAskForKeyCode(string askRequestId, string askUserId)
	{
		if (TutorialManager.Instance.IsDone() && !PopupManager.HasActivePopups())
		{
		}
	}
	
	/// <summary>
	/// Sends a key code to the asking user, then removes that user from the deferred ask list.
	/// </summary>
	void AskResend(string askUserId)
	{
		CreateRequest(RequestType.Send, RewardType.RewardKeyCode, true, askUserId, null);
		DeleteAskUserId(askUserId);
	}
	
	/// <summary>
	/// Defers an ask by storing the user id once in ASK_KC_LATER and turning on the free-car
	/// indicators. CheckAskPopups later reads the list again, and HasPendingKeyCodesRequests
	/// reports it as pending.
	/// </summary>
	void AskNotNow(string askUserId)
	{
		string askLaterKeyCodesString = PlayerPrefs.GetString("ASK_KC_LATER", string.Empty);
		if (!askLaterKeyCodesString.Contains(askUserId))
			askLaterKeyCodesString += askUserId + "|";
		dailyFreeCarNotifOnce = false;
		SocialPromotion.sendToFriendIndicatorState = true;
		SocialPromotion.instance.SetSendToFriendIndicatorState(true);
		PlayerPrefs.SetString("ASK_KC_LATER", askLaterKeyCodesString);
		PlayerPrefs.Save();
	}
	
	/// <summary>
	/// Runs once per process because of the static checkAskPopups flag. Every stored deferred ask
	/// is passed to CreatePopupAskForKeyCode. The list is written back as it was read, so nothing
	/// is removed here.
	/// </summary>
	public void CheckAskPopups()
	{
		if (checkAskPopups)
			return;
		
		checkAskPopups = true;
		string askLaterKeyCodesString = PlayerPrefs.GetString("ASK_KC_LATER", string.Empty);
		string[] askUserIds = askLaterKeyCodesString.Split('|');
		for (int i=0; i<askUserIds.Length; i++)
		{
			if (!string.IsNullOrEmpty(askUserIds[i]))
			{
				CreatePopupAskForKeyCode(null, askUserIds[i]);
			}
		}
		PlayerPrefs.SetString("ASK_KC_LATER", askLaterKeyCodesString);
		PlayerPrefs.Save();
	}
	
	void DeleteAskUserId(string askUserId)
	{
		string askLaterKeyCodesString = PlayerPrefs.GetString("ASK_KC_LATER", string.Empty);
		string[] askUserIds = askLaterKeyCodesString.Split('|');
		for (int i=0; i<askUserIds.Length; i++)
		{
			if (!string.IsNullOrEmpty(askUserIds[i]) && askUserId.Equals(askUserIds[i]))
			{
				askLaterKeyCodesString = askLaterKeyCodesString.Replace(askUserIds[i]+"|", string.Empty);
			}
		}
		PlayerPrefs.SetString("ASK_KC_LATER", askLaterKeyCodesString);
		PlayerPrefs.Save();
	}
	
	/// <summary>
	/// Does nothing until the tutorial is done. It merges receivedKeys into KC_IDS without
	/// duplicates, then compares against the snapshot taken before the merge. That way only keys
	/// that are truly new get a popup, and only while the free car is unclaimed.
	/// </summary>
	public void UpdateSavedKeyCodes()
	{
		if (!TutorialManager.Instance.IsDone())
			return;
		
		string previouslySavedKeys = PlayerPrefs.GetString("KC_IDS", string.Empty);
		string previouslySavedKeysFirst = previouslySavedKeys;
		foreach(string newKey in receivedKeys)
		{
			if (!previouslySavedKeys.Contains(newKey))
			{
				previouslySavedKeys += newKey + "|";
			}
		}
		PlayerPrefs.SetString("KC_IDS", previouslySavedKeys);
		PlayerPrefs.Save();
		
		if (!SocialPromotion.IsFreeCarClaimed())
		{
			foreach(string newKey in receivedKeys)
			{
				if (!previouslySavedKeysFirst.Contains(newKey))
				{
					CreatePopupNewKeyReceived(newKey);
				}
			}
		}
	}
	
	public void AddKeyDebug()
	{
		// Range with int arguments excludes the maximum, so the ids are seven-digit numbers from
		// 1000000 to 3999999.
		string randomKey = UnityEngine.Random.Range(1000000, 4000000).ToString();
		if (!receivedKeys.Contains(randomKey))
		{
			receivedKeys.Add(randomKey);
		}
		UpdateSavedKeyCodes();
	}
	
	void CreatePopupNewKeyReceived(string entry)
	{
	}
	
	/// <summary>
	/// Leaves the social rewards pane first, if it is open, so the promotion window is not shown on
	/// top of it.
	/// </summary>
	void TryShowPromotionWindow()
	{
		if (MenuControl.instance != null && MenuControl.instance.socialRewardsPane.gameObject.activeInHierarchy)
		{
			MenuControl.instance.GoBack();
		}		
		if (SocialPromotion.instance != null)
		{
			SocialPromotion.instance.socialPromotionWindow.Show();
			SocialPromotion.instance.UnlockKeyAnimated();
		}
	}
	
	public string GetFuelCount()
	{
		return prevFuelCnt.ToString();
	}
	
	public string GetPowerBoostsCount()
	{
		return prevPowerBoostCnt.ToString();
	}
	
	public int GetFuelCountInt()
	{
		return prevFuelCnt;
	}
	
	public int GetPowerBoostsCountInt()
	{
		return prevPowerBoostCnt;
	}
	
	/// <summary>
	/// Deletes one fuel through SocialMediaDeleter, then lowers the local count to match.
	/// </summary>
	public void UseFuel(bool delFromServ)
	{
		SocialMediaDeleter.DeleteFuel(delFromServ);
		UpdateFuelCnt();
	}
	
	/// <summary>
	/// Lowers the cached count by one without going below zero, so 0 stays 0. FUEL_CNT is set but
	/// not saved here.
	/// </summary>
	public void UpdateFuelCnt()
	{
		int fuelCnt = prevFuelCnt - 1;
		if (fuelCnt < 0)
			fuelCnt = 0;
		
		PlayerPrefs.SetInt("FUEL_CNT", fuelCnt);
		prevFuelCnt = fuelCnt;
	}
	
	public void UsePowerBoost(bool delFromServ)
	{
		SocialMediaDeleter.DeletePowerBoost(delFromServ);
		UpdatePowerBoostCount();
	}
	
	/// <summary>
	/// Same clamp-at-zero decrement as UpdateFuelCnt, stored under PB_CNT.
	/// </summary>
	public void UpdatePowerBoostCount()
	{
		int powerBoostsCnt = prevPowerBoostCnt - 1;
		if (powerBoostsCnt<0) powerBoostsCnt = 0;
		
		PlayerPrefs.SetInt("PB_CNT", powerBoostsCnt);
		prevPowerBoostCnt = powerBoostsCnt;
	}
	
	void CreatePlayerBox(GameObject playerBoxesParent, float yOffset, IDictionary respDict, bool isReqs)
	{
		string resourceName = "ReturnFavorPlayerBox";
		if (isReqs)
			resourceName = "ReturnAskPlayerBox";
		
		GameObject lbBox = Instantiate(Resources.Load("Prefabs/"+resourceName)) as GameObject;
		lbBox.transform.parent = playerBoxesParent.transform;
		lbBox.transform.localPosition = Vector3.zero;
		lbBox.transform.SetLocalPositionY(yOffset * playerBoxSlot);
		playerBoxSlot++;
		
		ReturnFavorPlayerBox returnLbBox = lbBox.GetComponent<ReturnFavorPlayerBox>();

		string playerId = respDict == null ? playerBoxSlot.ToString() : respDict["id"] as string;
		string playerName = respDict == null ? GenerateRandomString(8) : respDict["name"] as string;
		
		returnLbBox.SetPlayer(playerId, playerName);
		if (isReqs == false)
		{
			returnLbBox.sendFuelBtn.roller = SocialRewardsPane.instance.playerBoxRoller;
			returnLbBox.sendPowerBoostBtn.roller = SocialRewardsPane.instance.playerBoxRoller;
		}
		else
		{
			returnLbBox.sendFuelBtn.roller = SocialRewardsPane.instance.playerBoxAskRoller;
			returnLbBox.sendPowerBoostBtn.roller = SocialRewardsPane.instance.playerBoxAskRoller;
		}
		returnLbBox.isRequester = isReqs;
		returnLbBox.Init();
	}
	
	public int GetDonorsCount()
	{
		return donorsCnt;
	}
	
	public int GetRequestersCount()
	{
		return requestersCnt;
	}
	
	public bool GetSocialPromoStatus()
	{
		return isSocialPromoActive;
	}
	
	public bool IsFbSessionValid() 
	{
		return true;
	}

	public bool IsTwitterLoggedIn() 
	{
		return twitterSession != null;
	}
	
	/// <summary>
	/// Needs a network connection, the daily notification not yet marked as shown, and a finished
	/// tutorial. On top of that there must be something to show: stored fuel or boosts, donors or
	/// requesters, or a daily task still available (DAILY_STATE 0).
	/// </summary>
	public bool IsNewNotificationCenterNotif()
	{
		bool result = Application.internetReachability != NetworkReachability.NotReachable && dailyNotifCenterNotifOnce == false && TutorialManager.Instance.IsDone()
			&& (prevFuelCnt != 0 || prevPowerBoostCnt != 0
			    || GetDonorsCount() > 0 || GetRequestersCount() > 0 || PlayerPrefs.GetInt("DAILY_STATE", 0) == 0);
		return result;
	}

	public bool IsNewFreeCarNotif()
	{
		return Application.internetReachability != NetworkReachability.NotReachable && dailyFreeCarNotifOnce == false && TutorialManager.Instance.IsDone();
	}

	/// <summary>
	/// The followed flag is set before the 10 fuel is paid and the profile page is opened, so the
	/// reward can be earned only once. Without a connection, only a no-network popup appears.
	/// </summary>
	public void FollowOnTwitter()
	{
		if (Connectivity.IsInternetConnected()) 
		{	
			if (!IsTwitterFollowed)
			{
				IsTwitterFollowed = true;
				PlayerData.AddFuel(10);
				Application.OpenURL("https://twitter.com/intent/user?screen_name=examplegames");
			}
		}
		else
		{
			Popup popup = PopupManager.GetCleanPopup();
			popup.Init();
			popup.SetLabel("popup_no_net_label");
			popup.SetBody("popup_no_net");
			popup.SetButtons(new PopupButtonParams(PopupButton.Variant.Green, null, true, "popup_ok"));
		}
	}
	
	/// <summary>
	/// Allowed only more than 12 whole hours after the last rewarded tweet. With no record,
	/// GetHoursSinceLastTweet returns 24, so a first tweet always passes.
	/// </summary>
	public void TweetForFuel()
	{		
		if (Connectivity.IsInternetConnected()) 
		{
			if (GetHoursSinceLastTweet() > 12)
			{
				string id = "0";
				string nikName = "0";
				string[] cost = new string[] {"http://short.example/game"};
				
				ShareList.UpdateShareParameters(ShareList.ShareName.ShareForFuel, cost, null, id, nikName);
				TryShare(ShareList.shares[ShareList.ShareName.ShareForFuel], Share.ShareType.Twitter);
			}
		}
		else
		{
			Popup popup = PopupManager.GetCleanPopup();
			popup.Init();
			popup.SetLabel("popup_no_net_label");
			popup.SetBody("popup_no_net");
			popup.SetButtons(new PopupButtonParams(PopupButton.Variant.Green, null, true, "popup_ok"));
		}
	}
	
	public enum RequestType
	{
		Send,
		AskFor
	}
	
	public enum RewardType
	{
		Fuel,
		PowerBoost,
		RewardKeyCode
	}
	
	/// <summary>
	/// Tick count parsed from PlayerPrefs and truncated to whole hours. A tweet 12.9 hours ago
	/// gives 12 (blocked), and one 13.5 hours ago gives 13 (allowed).
	/// </summary>
	public int GetHoursSinceLastTweet()
	{
		string prevTweetTimeTicks = PlayerPrefs.GetString("PrevTweetTimeTicks", string.Empty);
		if (!string.IsNullOrEmpty(prevTweetTimeTicks))
		{
			DateTime prevTweetTime = new DateTime(Convert.ToInt64(prevTweetTimeTicks));
			DateTime currTime = DateTime.Now;
			
			return (int)Math.Min((currTime - prevTweetTime).TotalHours, int.MaxValue);
		}
		return 24;
	}
	
	/// <summary>
	/// Ticks are stored as a string because PlayerPrefs has no 64-bit integer type.
	/// </summary>
	void SaveTweetTime()
	{
		PlayerPrefs.SetString("PrevTweetTimeTicks", DateTime.Now.Ticks.ToString());
		PlayerPrefs.Save();
	}
	
	const string IsTwitterFollowedKey = "TWFollowed";

	//DAILY
	
	public static int SecondsUntilDayEnd
	{
		// Tomorrow at the current clock time minus today's time of day is midnight tomorrow. At
		// 22:30:00 that leaves 5400 seconds. The result is clamped at 0 and floored to whole
		// seconds.
		get
		{
			DateTime verificationSpan;
            DateTime nextDay = DateTime.Now.AddDays(1);
            verificationSpan = nextDay.Subtract(DateTime.Now.TimeOfDay);
			float timeUntilEnd = Mathf.Clamp((float)(verificationSpan - DateTime.Now).TotalSeconds, 0, int.MaxValue);
			return Mathf.FloorToInt(timeUntilEnd);		
		}
	}
	
	/// <summary>
	/// While false, IsNewNotificationCenterNotif can report a new notification.
	/// </summary>
	public static bool dailyNotifCenterNotifOnce = false;
	/// <summary>
	/// While false, IsNewFreeCarNotif can report a new free-car notification. InitFreeCarIndicator
	/// and AskNotNow set it.
	/// </summary>
	public static bool dailyFreeCarNotifOnce = false;
	
	/// <summary>
	/// Stores the first run's time as the last reset. The two dates are compared at midnight, so
	/// any change of calendar day, forward or backward, reopens the daily task. That resets the
	/// sender count, state and send/ask exclusion lists. The key-code exclusion lists are not
	/// cleared here.
	/// </summary>
	public void InitDaily()
	{
		string lastDailyEpoch = PlayerPrefs.GetString("LAST_DAILY_EPOCH", string.Empty);
		long currEpoch = SocialMediaUtils.GetUnixTime(DateTime.Now);
		
		if (string.IsNullOrEmpty(lastDailyEpoch))
		{
			PlayerPrefs.SetString("LAST_DAILY_EPOCH", currEpoch.ToString());
			PlayerPrefs.Save();
			lastDailyEpoch = currEpoch.ToString();
		}
		
		long resLong = currEpoch;
		long.TryParse(lastDailyEpoch, out resLong);
		
		DateTime lastDt = SocialMediaUtils.GetDateTime(resLong);
		DateTime currDt = DateTime.Now;
		
		DateTime currDaily = new DateTime(lastDt.Year, lastDt.Month, lastDt.Day, 0,0,0);
		DateTime newDaily = new DateTime(currDt.Year, currDt.Month, currDt.Day, 0,0,0);
		
		if (Math.Abs((newDaily-currDaily).TotalDays) >= 1)
		{
			SocialRewardsPane.instance.DailyReactivate();
			PlayerPrefs.SetInt("DAILY_SENDERS", 0);
			PlayerPrefs.SetInt("DAILY_STATE", 0); //available
			PlayerPrefs.SetString("EXCLUDED_SEND_IDS", string.Empty);
			PlayerPrefs.SetString("EXCLUDED_ASK_IDS", string.Empty);
			PlayerPrefs.SetString("LAST_DAILY_EPOCH", currEpoch.ToString());
			PlayerPrefs.Save();
		}
	}

	/// <summary>
	/// Cash paid by DailyTaskCompleted. It stays 1000 until GetDailyCashAmount overwrites it with
	/// the tier amount.
	/// </summary>
	int dailyReward = 1000;
	
	/// <summary>
	/// Pays cash only if the task was still available (state 0), so a repeat completion on the same
	/// day gives no second payout.
	/// </summary>
	public void DailyTaskCompleted(int prevState)
	{
		if (prevState == 0)
		{
			PlayerData.AddCurrency(CurrencyType.Cash, dailyReward);
		}
		SocialRewardsPane.instance.DailyCompleted();
	}
	
	int dailyCompletedSends;
		
	/// <summary>
	/// Adds one to the stored sender count. On the third sender, stored count 2 becomes 3, which
	/// completes the task, resets the count to 0 and marks DAILY_STATE as 1.
	/// </summary>
	public void DailySenderAdd()
	{
		int sendersCnt = PlayerPrefs.GetInt("DAILY_SENDERS", 0);
		dailyCompletedSends = sendersCnt;
		dailyCompletedSends = dailyCompletedSends + 1;
		
		if (dailyCompletedSends >= 3)
		{
			DailyTaskCompleted(PlayerPrefs.GetInt("DAILY_STATE", 0));
			dailyCompletedSends = 0;
			PlayerPrefs.SetInt("DAILY_STATE", 1); //completed
		}
		
		PlayerPrefs.SetInt("DAILY_SENDERS", dailyCompletedSends);
		PlayerPrefs.Save();
	}
	
	/// <summary>
	/// Maps the unlocked tier to a cash amount; tiers 5 and above share the tier-5 amount. A tier
	/// below 1 leaves dailyReward at whatever it held before.
	/// </summary>
	public int GetDailyCashAmount()
	{
		if (RaceManager.Instance.ClampedUnlockedTier == 1) dailyReward = 4750;
		else if (RaceManager.Instance.ClampedUnlockedTier == 2) dailyReward = 7500;
		else if (RaceManager.Instance.ClampedUnlockedTier == 3) dailyReward = 10000;
		else if (RaceManager.Instance.ClampedUnlockedTier == 4) dailyReward = 14500;
		//LIMITED TO T5
		else if (RaceManager.Instance.ClampedUnlockedTier >= 5) dailyReward = 27750;
		
		return dailyReward;
	}
	
	#endregion

	#region ANALYTICS

	public void ReportEvent(string eventName, Dictionary<string, object> parameters = null) 
	{
    }

    public void ReportPurchaseEvent(float value, string currencyCode, Dictionary<string, object> parameters = null) 
	{
    }
	
	#endregion

	#region SHARE
	
	/// <summary>
	/// Builds the share text from the opponent, finishing position, localized race name and tier
	/// label. Daily races use the car-name override instead of the tier number. It then shares to
	/// Facebook with 0 fuel and 500 silver passed as reward strings.
	/// </summary>
	public void ShareRace(Race race)
	{
		var raceData = race.raceData;
		var tierString = (raceData.Variant != RaceVariant.Daily) ? race.raceData.Tier.ToString() : (raceData as DailyRaceData).carNameOverride;
		int position = RaceManager.Instance.GetTierData(race.raceData.Tier).GetPositionInRace(raceData.Variant);
		
		string[] parameters = { raceData.opponent.Name, position.ToString(), LocalizationManager.GetText(race.raceData.NameId), string.Format(LocalizationManager.GetText("tier_label"), tierString)};

		string fuelReward = "0";
		string silverReward = "500";
		
		ShareList.UpdateShareParameters(ShareList.ShareName.RaceWon, null, parameters, fuelReward, silverReward);
		TryShare(ShareList.shares[ShareList.ShareName.RaceWon], Share.ShareType.Facebook);
	}

	private string GenerateRandomString(int length)
	{
		string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
		char[] stringChars = new char[length];
		System.Random random = new System.Random();

		for (int i = 0; i < stringChars.Length; i++)
		{
			stringChars[i] = chars[random.Next(chars.Length)];
		}
		
		return new String(stringChars);
	}
	
	#endregion
}
