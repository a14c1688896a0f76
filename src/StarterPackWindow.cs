/*
 * Shows a starter pack offer. SetupFor finds the pack by id in the shop data, picks a slot layout,
 * places the currency and fuel items into slots in order, and spawns or clears the car preview.
 * Prices come from StoreManager; if the store is not ready yet, a one-shot Initd handler refreshes
 * them later. Show subscribes to purchases and Escape, and Hide drops them unless the pack is
 * active with no time left. In that case it asks before discarding the offer. Buying the current
 * pack clears it and, for a car pack, selects the car and opens the garage.
 */
using System;
using Data.Utils;
using MIVEFEN.Localization;
using UnityEngine;

public class StarterPackWindow: Window, IEscapeBackable {
	public TextMesh timeDisplay;
	public CurrencyGroup currencyGroup1;
	public CurrencyGroup currencyGroup2;
	public GameObject unlimitedFuelPack;
	public GameObject carPack;
	public SpriteRenderer carTierDisplay;
	public TextMesh carNameDisplay;
	public TextMesh carOverallDisplay;

	public TextMesh totalWorthDisplay;
	public TextMesh priceDisplay;
	public TextMesh discountDisplay;

	StarterPackData currentPack;

	public StarterPackCountdownDisplay countdown;

	public GameObject mainButton;

	[Header("Slots")]
	[SerializeField]
	Transform[] carFocusSlots;
	[SerializeField]
	Transform[] noCarSlots;
	[SerializeField]
	Transform[] noCarSlots3;

	Transform[] currentSlots;
	int slotIndex;

	[Header("Preview")]
	[SerializeField]
	GameObject previewGenerator;
	[SerializeField]
	Transform previewGeneratorCarSlot;

	[Serializable]
	public class CurrencyGroup {
		public GameObject group;
		public GameObject pic;
		public TMProFontLabel display;

		/// <summary>
		/// The icon from the previous Set. It is destroyed before a new one spawns, so repeated
		/// calls do not stack icons.
		/// </summary>
		[SerializeField]
		GameObject spawnedPic;

		/// <summary>
		/// A null pack leaves the group as it was. The new icon is centred under pic at 0.6 scale.
		/// </summary>
		public void Set(StarterPackData.CurrencyPack currencyPack) {
			if(currencyPack != null) {
				display.SetLabelText(
					MenuSprites.Instance.GetCurrencyTextTag(currencyPack.type) +
					" " +
					currencyPack.amount.ToString("n0", FormatHelper.numberFormatter));

				if(spawnedPic) {
					UnityEngine.Object.Destroy(spawnedPic);
				}

				spawnedPic = (GameObject)Instantiate(MenuSprites.GetIAPGameObject(currencyPack.picId));
				spawnedPic.transform.parent = pic.transform;
				spawnedPic.transform.localPosition = Vector3.zero;
				spawnedPic.transform.localScale = Vector3.one * 0.6f;
			}
		}
	}

	#region UI
	public void ShowForCurrent() {
		SetupForCurrent();
		Show();
	}

	public void SetupForCurrent() {
		SetupFor(PromotionManager.Instance.currentStarterPackId);
	}

	public void SetupFor(string packId) {
		ShopData data = GameData.instance.shopData;

		// Array.Find returns null when no pack has this id; the window then keeps its previous
		// pack.
		StarterPackData packData = Array.Find(data.starterPacks, (StarterPackData sp) => { return sp.id == packId; });

		if(packData != null) {
			SetupFor(packData);
		}
	}

	public void SetupFor(StarterPackData packData) {
		currentPack = packData;

		// Car packs always use carFocusSlots. If CarManager has no such car, the car labels keep
		// their old values and no model spawns.
		if(packData.HasCar()) {
			currentSlots = carFocusSlots;
			carPack.SetActive(true);
			CarData car = CarManager.Instance.GetCar(packData.carId);
			if(car != null) {
				carTierDisplay.sprite = MenuSprites.GetTierSprite(car.tier);
				carNameDisplay.text = car.displayName;
				carOverallDisplay.text = car.ratingBase.ToString();
				SpawnCar(car);
			}
		}
		else {
			int packCount = 0;
			if(packData.HasCurrency1()) {
				packCount++;
			}
			if(packData.HasCurrency2()) {
				packCount++;
			}
			if(packData.HasUnlimitedFuel()) {
				packCount++;
			}

			// The three-slot layout is used only when all three items are present; two currencies
			// alone use noCarSlots. Slots fill in the order currency1, currency2, fuel, so a
			// layout needs at least as many slots as items shown.
			currentSlots = packCount > 2 ? noCarSlots3 : noCarSlots;
			carPack.SetActive(false);

			ClearCar();
		}

		slotIndex = 0;

		if(packData.HasCurrency1()) {
			currencyGroup1.group.SetActive(true);
			currencyGroup1.group.transform.position = currentSlots[slotIndex].transform.position;
			currencyGroup1.group.transform.localScale = currentSlots[slotIndex].transform.localScale;
			currencyGroup1.Set(packData.currency1);
			slotIndex++;
		}
		else {
			currencyGroup1.group.SetActive(false);
		}

		if(packData.HasCurrency2()) {
			currencyGroup2.group.SetActive(true);
			currencyGroup2.group.transform.position = currentSlots[slotIndex].transform.position;
			currencyGroup2.group.transform.localScale = currentSlots[slotIndex].transform.localScale;
			currencyGroup2.Set(packData.currency2);
			slotIndex++;
		}
		else {
			currencyGroup2.group.SetActive(false);
		}

		if(packData.HasUnlimitedFuel()) {
			unlimitedFuelPack.SetActive(true);
			unlimitedFuelPack.transform.position = currentSlots[slotIndex].transform.position;
			unlimitedFuelPack.transform.localScale = currentSlots[slotIndex].transform.localScale;
			slotIndex++;
		}
		else {
			unlimitedFuelPack.SetActive(false);
		}


		// Removing the handler before adding it keeps repeated SetupFor calls from registering it
		// twice.
		if(!StoreManager.Instance.IsInitialized()) {
			StoreManager.Initd -= StoreInitialized;
			StoreManager.Initd += StoreInitialized;
		}

		RefreshIAPPrices();

		countdown.RefreshTime();
	}

	/// <summary>
	/// One-shot: it unsubscribes itself after the first refresh.
	/// </summary>
	void StoreInitialized() {
		RefreshIAPPrices();
		StoreManager.Initd -= StoreInitialized;
	}

	/// <summary>
	/// The total worth undoes the discount: a cost of 4.99 at 50% gives 4.99 / 0.5 = 9.98 in "f2"
	/// format, with the currency code appended without a space.
	/// </summary>
	void RefreshIAPPrices() {
		decimal cost = StoreManager.Instance.GetPriceFor(currentPack.id);
		totalWorthDisplay.text = ((float)cost / (1 - (currentPack.discountPercent / 100f))).ToString("f2") +
			StoreManager.Instance.GetCurrencyCodeFor(currentPack.id);
		priceDisplay.text = StoreManager.Instance.GetPriceStringFor(currentPack.id);
		discountDisplay.text = "-" + currentPack.discountPercent + "%";
	}

	/// <summary>
	/// Runs for every purchase while the window is shown, and hides the window in all cases. Only a
	/// matching id clears the pack and applies the car.
	/// </summary>
	void ItemPurchased(string id, int arg) {
		if(id == currentPack.id) {
			PromotionManager.Instance.ClearStarterPack();

			if(currentPack.HasCar()) {
				CarManager.Instance.CurrentPlayerCarId = currentPack.carId;
				MenuControl.instance.ShowPane(PaneType.Garage, true);
			}
		}
		Hide();
	}
	#endregion

	#region Basic window methods
	/// <summary>
	/// The preview generator is active only while the window is shown, and Hide turns it off.
	/// </summary>
	public override void Show() {
		base.Show();
		EscapeButtonHandler.Register(this);
		StoreManager.ItemPurchasedEvent += ItemPurchased;

		previewGenerator.SetActive(true);
	}

	public override void Hide() {
		GameSessionInfo.manuallyEnteredIntoStarter = false;

		// A normal hide happens when no pack is active or time remains. Otherwise a popup asks
		// first: yes clears the pack and calls Hide again, and no only closes the popup. The main
		// button stays visible only while a pack is still active.
		if(!PromotionManager.Instance.HasStarterPackActive() || PromotionManager.Instance.SecondsUntilCurrentPackEnd > 0) {
			base.Hide();
			EscapeButtonHandler.Deregister(this);
			StoreManager.ItemPurchasedEvent -= ItemPurchased;

			mainButton.SetActive(PromotionManager.Instance.HasStarterPackActive());
		}
		else {
			CharacterPopup popup = PopupManager.GetCleanCharPopup();
			popup.Init();
			popup.SetBody("starter_pack_exit_prompt");
			popup.SetPic("seller");
			popup.SetButtons(new PopupButtonParams(PopupButton.Variant.Orange, () => {
				PromotionManager.Instance.ClearStarterPack();
				Hide();
			}, true, "popup_yes"),
				new PopupButtonParams(PopupButton.Variant.Orange, null, true, "popup_no"));
		}

		// These run on both paths, so the preview and the store callback are dropped even while
		// the confirmation popup is up.
		StoreManager.Initd -= StoreInitialized;

		previewGenerator.SetActive(false);
	}
	#endregion

	#region car preview
	/// <summary>
	/// Returns early when there is no model id or the same model is already spawned. Otherwise it
	/// replaces the preview, resets its local transform under the slot, and applies the default
	/// part group when the car has groups.
	/// </summary>
	void SpawnCar(CarData carData) {
		if(string.IsNullOrEmpty(carData.modelId)) {
			return;
		}

		if(carData.modelId == spawnedModelId) {
			return;
		}

		ClearCar();

		CarModel spawned = CarModel.Spawn(carData.modelId);
		spawned.SetForMenu();
		spawned.transform.parent = previewGeneratorCarSlot;
		spawned.transform.ResetLocal();
		spawnedModelId = carData.modelId;

		if(carData.HasPartGroups()) {
			spawned.SetExtraPartGroup(carData.GetDefaultPartGroupId());
		}
	}

	string spawnedModelId;

	/// <summary>
	/// Clearing spawnedModelId makes the next SpawnCar spawn again, even for the same model.
	/// </summary>
	void ClearCar() {
		spawnedModelId = null;
		if(previewGeneratorCarSlot.childCount > 0) {
			previewGeneratorCarSlot.DestroyAllChildren();
		}
	}
	#endregion

	#region button callbacks
	public void EscapeButtonAction() {
		Hide();
	}

	/// <summary>
	/// The result arrives later through ItemPurchasedEvent and ItemPurchased.
	/// </summary>
	public void BuyAction() {
		if(Device.IsConnected()) {
			StoreManager.Instance.PurchaseItem(currentPack.id);
		}
		else {
			PopupManager.CreateNoNetPopup();
		}
	}

	public void HideAction() {
		Hide();
	}
	#endregion

	#region debug
	string GetTag() {
		return "[StarterPackWindow] ";
	}
	#endregion

	#region destroy
	/// <summary>
	/// Drops the static Initd handler so a destroyed window is not called back.
	/// </summary>
	void OnDestroy() {
		StoreManager.Initd -= StoreInitialized;
	}
	#endregion
}
