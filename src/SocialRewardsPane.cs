/*
 * Runs the social rewards screen, where the player sends fuel and power boosts to friends, asks
 * friends for them, returns favours and watches a daily reward. Enabling the pane subscribes to
 * the Facebook login event and fills the daily reward labels. Showing it picks the logged-in or
 * logged-out windows and, when online, starts repeating polls that WillHide cancels again. The
 * return-favour and ask windows each hold a list of player boxes. CheckPlayerBoxes reads the list
 * from whichever window is open, and the send and check-all methods act on that list. CanHide
 * refuses to hide while either window is open, and PrepareToHide closes both.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Object = UnityEngine.Object;
using MIVEFEN.Localization;

public class SocialRewardsPane: Pane {
	/// <summary>
	/// Assigned in Awake. The static CreateNoNetPopup goes through it, so a pane must have woken
	/// before that popup is built.
	/// </summary>
	public static SocialRewardsPane instance;

	//UI
	public TextMesh fuelIndicatorDisplay;
	public TextMesh powerBoostIndicatorDisplay;
	public GameObject returnFavorWindow;
	public GameObject returnAskRequestsWindow;
	public GameObject playerBoxesParent;
	public GameObject playerBoxesAskParent;
	public PlayerBoxRoller playerBoxRoller;
	public PlayerBoxRoller playerBoxAskRoller;
	public GameObject sendWindowFb;
	public GameObject askWindowFb;
	public GameObject windowNoFb;
	public GameObject windowMechanicGifts;
	public GameObject returnFavourNoDonors;
	public GameObject returnFavourDonors;
	public GameObject returnAskNoRequesters;
	public GameObject returnAskRequesters;
	/// <summary>
	/// Filled by CheckPlayerBoxes, which every method that reads it calls first, so it always holds
	/// the boxes of the window open at call time.
	/// </summary>
	ReturnFavorPlayerBox[] playerBoxes;
	public GameObject checkAllFuel;
	public GameObject checkAllPowerBoost;
	public GameObject checkAllAskFuel;
	public GameObject checkAllAskPowerBoost;
	public TextMesh timeUntilDailyEnd;
	public GameObject dailyToDo;
	public GameObject dailyCompleted;
	public TMLocalizedLabel dailyRewardLabel;
	public TMProFontLabel returnFavorWindowHeader;
	public TMProFontLabel returnAskWindowHeader;
	/// <summary>
	/// True between ReturnAskRequestsAction and CloseReturnAskRequestsAction. The check-all toggles
	/// clear the opposite favour-window indicator only while this is false.
	/// </summary>
	bool isReturnAsk;



	private void BackAction() {
		MenuControl.instance.GoBack();
	}

	void Awake() {
		instance = this;
	}

	/// <summary>
	/// Paired with the unsubscribe in OnDisable. InitDaily runs on every enable, so the labels pick
	/// up the current daily cash amount.
	/// </summary>
	void OnEnable() {
		SocialMedia.FBLoggedInEvent += FbLoginSuccess;
		InitDaily();
	}

	void OnDisable() {
		SocialMedia.FBLoggedInEvent -= FbLoginSuccess;
	}

	/// <summary>
	/// Also the FBLoggedInEvent handler, so the pane switches to the logged-in windows as soon as
	/// login finishes.
	/// </summary>
	private void FbLoginSuccess() {
		windowNoFb.SetActive(false);
		sendWindowFb.SetActive(true);
		askWindowFb.SetActive(true);
		windowMechanicGifts.SetActive(true);
	}

	private void FbNotLogged() {
		windowNoFb.SetActive(true);
		sendWindowFb.SetActive(false);
		askWindowFb.SetActive(false);
		windowMechanicGifts.SetActive(false);
	}

	private void CheckFbStatus() {
		if(SocialMedia.instance.IsFbSessionValid()) {
			FbLoginSuccess();
		}
		else {
			FbNotLogged();
		}
	}

	/// <summary>
	/// The bonus text fills both the localized reward label and the two window headers; an amount
	/// of 500 gives headers of the tagline followed by " 500". A stored DAILY_STATE of 1 switches
	/// to the completed view. Any other value, including the default 0, leaves the view as it is.
	/// </summary>
	private void InitDaily() {
		string bonus = SocialMedia.instance.GetDailyCashAmount().ToString();
		dailyRewardLabel.Refresh(dailyRewardLabel.localizationId, bonus);
		string textTag = LocalizationManager.GetText("mb_rc_tagline_blw");
		returnFavorWindowHeader.SetLabelText(textTag + " " + bonus);
		returnAskWindowHeader.SetLabelText(textTag + " " + bonus);
		int dailyState = PlayerPrefs.GetInt("DAILY_STATE", 0);
		if(dailyState == 1) {
			DailyCompleted();
		}
	}






	/// <summary>
	/// The Facebook check runs whatever the network state. When offline, the no-net popup appears
	/// and no polling starts. When online, the first call of each repeat happens at time 0, so the
	/// displays fill at once; counts then repeat every 5 s, and the timer and daily refresh every 1
	/// s. InvokeRepeating finds methods by name string, so renaming any of them breaks its poll.
	/// </summary>
	protected override void WillShow() {
		base.WillShow();

		CheckFbStatus();

		if(!Connectivity.IsInternetConnected()) {
			CreateNoNetPopup();
		}
		else {
			Connectivity.networkStateChange += ConnectionState;
			InvokeRepeating("RefreshFuelStatus", 0, 5);
			InvokeRepeating("RefreshPowerBoostStatus", 0, 5);
			InvokeRepeating("RefreshDonorsCount", 0, 5);
			InvokeRepeating("RefreshRequestersCount", 0, 5);
			InvokeRepeating("SetDailyTimer", 0, 1);
			InvokeRepeating("InitDailyPane", 0, 1);
			SocialMedia.dailyNotifCenterNotifOnce = true;
		}
	}

	/// <summary>
	/// Mirrors WillShow. Cancelling an invoke that was never started, as on the offline path, has
	/// no effect.
	/// </summary>
	protected override void WillHide() {
		base.WillHide();

		Connectivity.networkStateChange -= ConnectionState;

		CancelInvoke("RefreshFuelStatus");
		CancelInvoke("RefreshPowerBoostStatus");
		CancelInvoke("RefreshDonorsCount");
		CancelInvoke("RefreshRequestersCount");
		CancelInvoke("SetDailyTimer");
		CancelInvoke("InitDailyPane");

	}

	public override bool CanHide() {
		return !returnFavorWindow.activeSelf && !returnAskRequestsWindow.activeSelf;
	}

	public override void PrepareToHide() {
		if(returnFavorWindow.activeSelf) {
			returnFavorWindow.SetActive(false);
		}
		if(returnAskRequestsWindow.activeSelf) {
			returnAskRequestsWindow.SetActive(false);
		}
	}

	/// <summary>
	/// Only a loss of connection reacts here; a restored connection does nothing.
	/// </summary>
	void ConnectionState(bool state) {
		if(!state) {
			CreateNoNetPopup();
		}
	}

	/// <summary>
	/// The init callback and the OK button both call CloseNoInternetWindow on the instance, which
	/// closes both return windows and navigates back out of the pane.
	/// </summary>
	public static void CreateNoNetPopup() {
		Popup popup = PopupManager.GetCleanPopup();
		popup.Init(instance.CloseNoInternetWindow);
		popup.SetLabel("popup_no_net_label");
		popup.SetBody("popup_no_net");
		popup.SetButtons(
			new PopupButtonParams(PopupButton.Variant.Green, instance.CloseNoInternetWindow, true, "popup_ok"));
	}

	void CloseNoInternetWindow() {
		returnFavorWindow.SetActive(false);
		returnAskRequestsWindow.SetActive(false);
		MenuControl.instance.GoBack();
	}

	/// <summary>
	/// The ask window takes precedence. When it is closed, boxes come from the favour list even if
	/// the favour window is also closed.
	/// </summary>
	void CheckPlayerBoxes() {
		if(!returnAskRequestsWindow.activeSelf) {
			playerBoxes = playerBoxesParent.GetComponentsInChildren<ReturnFavorPlayerBox>();
		}
		else {
			playerBoxes = playerBoxesAskParent.GetComponentsInChildren<ReturnFavorPlayerBox>();
		}
	}

	/// <summary>
	/// Gathers the ids of boxes whose fuel checkbox is on and whose fuel-sent text is hidden, then
	/// drops the trailing comma; ids a and b give "a,b," and then "a,b". When no box qualifies, no
	/// request is made.
	/// </summary>
	public void SendFuel() {
		CheckPlayerBoxes();

		if(playerBoxes != null && playerBoxes.Length > 0) {
			string friendsToSend = string.Empty;
			int playerCount = 0;

			for(int i = 0; i < playerBoxes.Length; i++) {
				if(playerBoxes[i].sendFuelCheckbox.activeSelf && !playerBoxes[i].fuelSentTxt.activeSelf) {
					friendsToSend += playerBoxes[i].playerId + ",";
					playerCount++;
				}
			}

			if(!string.IsNullOrEmpty(friendsToSend) && playerCount > 0) {
				friendsToSend = friendsToSend.Substring(0, friendsToSend.Length - 1);

				ReturnFavorPlayerBox.isSendingfuel = true;

				SocialMedia.instance.CreateRequest(SocialMedia.RequestType.Send, SocialMedia.RewardType.Fuel, false, friendsToSend);
			}
		}

	}

	/// <summary>
	/// Same selection as SendFuel, but it reads the power-boost checkbox and the power-boost sent
	/// text, and it sets the static flag to false.
	/// </summary>
	public void SendPowerBoost() {
		CheckPlayerBoxes();

		if(playerBoxes != null && playerBoxes.Length > 0) {
			string friendsToSend = string.Empty;
			int playerCount = 0;

			for(int i = 0; i < playerBoxes.Length; i++) {
				if(playerBoxes[i].sendPowerBoostCheckbox.activeSelf && !playerBoxes[i].powerBoostSentTxt.activeSelf) {
					friendsToSend += playerBoxes[i].playerId + ",";
					playerCount++;
				}
			}

			if(!string.IsNullOrEmpty(friendsToSend) && playerCount > 0) {
				friendsToSend = friendsToSend.Substring(0, friendsToSend.Length - 1);

				ReturnFavorPlayerBox.isSendingfuel = false;

				SocialMedia.instance.CreateRequest(SocialMedia.RequestType.Send, SocialMedia.RewardType.PowerBoost, false, friendsToSend);
			}
		}
	}

	/// <summary>
	/// Unlike SendFuel, this passes no recipient list to CreateRequest.
	/// </summary>
	public void SendFuelSimple() {
		SocialMedia.instance.CreateRequest(SocialMedia.RequestType.Send, SocialMedia.RewardType.Fuel);
	}

	public void SendPowerBoostSimple() {
		SocialMedia.instance.CreateRequest(SocialMedia.RequestType.Send, SocialMedia.RewardType.PowerBoost);
	}

	public void AskFuel() {
		SocialMedia.instance.CreateRequest(SocialMedia.RequestType.AskFor, SocialMedia.RewardType.Fuel);
	}

	public void AskPowerBoost() {
		SocialMedia.instance.CreateRequest(SocialMedia.RequestType.AskFor, SocialMedia.RewardType.PowerBoost);
	}

	public void RefreshFuelStatus() {
		fuelIndicatorDisplay.text = SocialMedia.instance.GetFuelCount();
	}

	public void RefreshPowerBoostStatus() {
		powerBoostIndicatorDisplay.text = SocialMedia.instance.GetPowerBoostsCount();
	}

	/// <summary>
	/// Only acts on a positive count. It adds one fuel to the player, consumes one through
	/// SocialMedia, then refreshes the display at once instead of waiting up to 5 s for the poll.
	/// </summary>
	public void UseFuel() {
		if(SocialMedia.instance.GetFuelCountInt() > 0) {
			PlayerData.AddFuel(1, false);

			SocialMedia.instance.UseFuel(true);

			RefreshFuelStatus();
		}
	}

	/// <summary>
	/// Converts one power boost into one extra mechanic race, then refreshes both the counter and
	/// the pane.
	/// </summary>
	public void UsePowerBoost() {
		if(SocialMedia.instance.GetPowerBoostsCountInt() > 0) {
			PlayerData.SetMechanicRaces((int)PlayerData.MechanicRaces + 1);

			SocialMedia.instance.UsePowerBoost(true);

			RefreshPowerBoostStatus();

			Refresh();
		}
	}

	/// <summary>
	/// SocialMedia fills playerBoxesParent through the roller. The ask variant below passes true
	/// and uses the ask parent and roller.
	/// </summary>
	public void ReturnFavorAction() {
		returnFavorWindow.SetActive(true);
		SocialMedia.instance.InitReturnData(playerBoxesParent, playerBoxRoller);
	}

	/// <summary>
	/// Resetting the check-all indicators means the window reopens with them off.
	/// </summary>
	void CloseReturnFavorAction() {
		returnFavorWindow.SetActive(false);

		checkAllFuel.SetActive(false);

		checkAllPowerBoost.SetActive(false);
	}

	void ReturnAskRequestsAction() {
		isReturnAsk = true;
		returnAskRequestsWindow.SetActive(true);
		SocialMedia.instance.InitReturnData(playerBoxesAskParent, playerBoxAskRoller, true);
	}

	void CloseReturnAskRequestsAction() {
		isReturnAsk = false;
		returnAskRequestsWindow.SetActive(false);

		checkAllAskFuel.SetActive(false);

		checkAllAskPowerBoost.SetActive(false);
	}

	/// <summary>
	/// Uses Unity's reachability, not Connectivity. When offline it shows PopupManager's popup,
	/// which, unlike the pane's own, does not navigate back.
	/// </summary>
	public void LoginToFb() {
		if(Application.internetReachability != NetworkReachability.NotReachable) {
			SocialMedia.LoginToFb();
		}
		else {
			PopupManager.CreateNoNetPopup();
		}
	}

	/// <summary>
	/// A count of zero or less shows the no-donors view; the requesters method below applies the
	/// same rule.
	/// </summary>
	void RefreshDonorsCount() {
		int count = SocialMedia.instance.GetDonorsCount();
		if(count > 0) {
			returnFavourDonors.SetActive(true);
			returnFavourNoDonors.SetActive(false);
		}
		else {
			returnFavourDonors.SetActive(false);
			returnFavourNoDonors.SetActive(true);
		}
	}

	void RefreshRequestersCount() {
		int count = SocialMedia.instance.GetRequestersCount();
		if(count > 0) {
			returnAskRequesters.SetActive(true);
			returnAskNoRequesters.SetActive(false);
		}
		else {
			returnAskRequesters.SetActive(false);
			returnAskNoRequesters.SetActive(true);
		}
	}

	/// <summary>
	/// Only ever turns an indicator on, never off. It picks the ask or favour indicator by which
	/// window is open, and in both windows it reads the send checkboxes. An empty box list leaves
	/// allChecked true, so the indicator turns on.
	/// </summary>
	public void CheckIfAllCheckboxes(bool isFuel) {
		CheckPlayerBoxes();
		bool allChecked = true;

		if(isFuel) {
			for(int i = 0; i < playerBoxes.Length; i++) {
				if(!playerBoxes[i].sendFuelCheckbox.activeSelf) {
					allChecked = false;
					break;
				}
			}

			if(allChecked) {
				(returnAskRequestsWindow.activeSelf ? checkAllAskFuel : checkAllFuel).SetActive(true);
			}
		}
		else {
			for(int i = 0; i < playerBoxes.Length; i++) {
				if(!playerBoxes[i].sendPowerBoostCheckbox.activeSelf) {
					allChecked = false;
					break;
				}
			}

			if(allChecked) {
				(returnAskRequestsWindow.activeSelf ? checkAllAskPowerBoost : checkAllPowerBoost).SetActive(true);
			}
		}
	}

	/// <summary>
	/// Toggles: every box is forced to the opposite of the indicator's current state, then the
	/// indicator flips, so an off indicator checks all boxes and turns on. The local variable
	/// shadows the field and points at the ask indicator while that window is open. In the favour
	/// window, the power-boost indicator is cleared.
	/// </summary>
	void CheckAllFuelToSend() {
		CheckPlayerBoxes();
		GameObject checkAllFuel = this.checkAllFuel;
		if(returnAskRequestsWindow.activeSelf) {
			checkAllFuel = checkAllAskFuel;
		}
		for(int i = 0; i < playerBoxes.Length; i++) {

			playerBoxes[i].ForceFuelCheck(!checkAllFuel.activeSelf);
		}

		checkAllFuel.SetActive(!checkAllFuel.activeSelf);

		if(!isReturnAsk) {
			if(checkAllPowerBoost.activeSelf) {
				checkAllPowerBoost.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Mirror of CheckAllFuelToSend for power boosts. Outside the ask flow it clears the fuel
	/// indicator.
	/// </summary>
	void CheckAllPowerBoostToSend() {
		CheckPlayerBoxes();

		GameObject checkAllPowerBoost = this.checkAllPowerBoost;
		if(returnAskRequestsWindow.activeSelf) {
			checkAllPowerBoost = checkAllAskPowerBoost;
		}

		for(int i = 0; i < playerBoxes.Length; i++) {
			playerBoxes[i].ForcePowerBoostCheck(!checkAllPowerBoost.activeSelf);
		}

		checkAllPowerBoost.SetActive(!checkAllPowerBoost.activeSelf);

		if(!isReturnAsk) {
			if(checkAllFuel.activeSelf) {
				checkAllFuel.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Only the Hours component is shown, so whole days drop out; 90061 s (1 day, 1 h, 1 min, 1 s)
	/// displays as 01:01:01.
	/// </summary>
	void SetDailyTimer() {
		int seconds = SocialMedia.SecondsUntilDayEnd;

		TimeSpan time = TimeSpan.FromSeconds(seconds);

		string timeDisplay = string.Format("{0:D2}:{1:D2}:{2:D2}", time.Hours, time.Minutes, time.Seconds);

		timeUntilDailyEnd.text = timeDisplay;
	}

	/// <summary>
	/// Calls SocialMedia's InitDaily each second while the pane is shown; this is not the pane's
	/// own InitDaily.
	/// </summary>
	void InitDailyPane() {
		SocialMedia.instance.InitDaily();
	}

	/// <summary>
	/// DailyCompleted and DailyReactivate switch between the to-do and completed daily views.
	/// </summary>
	public void DailyCompleted() {
		dailyToDo.SetActive(false);
		dailyCompleted.SetActive(true);
	}

	public void DailyReactivate() {
		dailyToDo.SetActive(true);
		dailyCompleted.SetActive(false);
	}
}
