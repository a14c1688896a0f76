/*
 * Exercises the game's economy end to end through its singletons: each test starts from Fresh,
 * which restarts the game on a save holding only tutorial progress, tops up balances with Fund,
 * drives purchases, deliveries, timers, rewards and options, and then reloads the affected manager
 * from the save to check the change was kept. Shared state that a test changes, such as an
 * upgrade's delivery delay, an event handler, the paid-store switch, options or forced English, is
 * put back in a finally block so later tests see the defaults.
 */
using System.Diagnostics;
using System.Reflection;
using Billing;
using MIVEFEN.Localization;
using UnityEngine;
using Xunit;

// Progression and the shop: upgrades, cars, customising, fuel, purchases, levels, dailies, achievements, options.
public class EconomyTests
{
    // A fresh save with the tutorial finished, loaded as a restart would (device-side state stays, so
    // does the Facebook bonus that goes with the device's login).
    static void Fresh(bool tutorialDone = true)
    {
        TestGame.Start();
        bool facebook = PlayerData.ReceivedRewardForFacebook;
        // Every tutorial track is marked finished; with tutorialDone false the save holds only a
        // throwaway key, so the tutorial starts at its first step.
        string tutorial = "1;" + (int)TutorialStep.TutorialFinished + ";" + (int)UpgradeTutorialStep.Finished + ";"
            + (int)MechanicTutorialStep.FreeMechanicUsed + ";" + (int)CustomizeTutorialStep.Finished;
        SaveManager.Instance.ForceLoadFromString(tutorialDone ? "{\"tutorial\":\"" + tutorial + "\"}" : "{\"x\":\"\"}");
        Global.ForceReload();
        PlayerData.SetReceivedFacebookReward(facebook);
        // Exceptions logged during the restart are dropped, so a test's Assert.Empty sees only its
        // own.
        EngineHost.Exceptions.Clear();
    }

    static void Fund(int cash, int premium)
    {
        PlayerData.AddCurrency(CurrencyType.Cash, cash);
        PlayerData.AddCurrency(CurrencyType.Premium, premium);
    }

    [Fact]
    public void UpgradeBoughtWithCashIsDeliveredWithPremiumFittedAtOnceAndQuickTuningIsUndone()
    {
        Fresh();
        Fund(100000, 1000);
        PlayerCar car = CarManager.Instance.CurrentPlayerCar;
        // All parts at stage 2 make stage 3 the next purchase for each part.
        car.SetAllUpgrades(2);
        Upgrade engine3 = car.Data.GetUpgrade(UpgradeType.Engine, 3);
        Assert.True(engine3.HasDelivery());

        int cash = PlayerData.Cash;
        // Payment and grant are separate calls; with false the engine part goes into delivery, so
        // stage 3 is owned while stage 2 stays fitted.
        Assert.True(PlayerData.TrySpendingCurrency(CurrencyType.Cash, engine3.price.Cash));
        car.SetOwnedUpgradeStage(UpgradeType.Engine, 3, false);
        Assert.Equal(cash - engine3.price.Cash, (int)PlayerData.Cash);
        Assert.Equal(3, car.GetMaxOwnedStage(UpgradeType.Engine));
        Assert.Equal(2, car.GetUsedUpgradeStage(UpgradeType.Engine));
        Assert.True(car.IsUpgradeBeingDelivered(UpgradeType.Engine, 3));

        int premium = PlayerData.PremiumCurrency;
        int rating = car.GetRating();
        Upgrade turbo3 = car.Data.GetUpgrade(UpgradeType.Turbo, 3);
        Assert.True(PlayerData.TrySpendingCurrency(CurrencyType.Premium, turbo3.price.PremiumCurrency));
        // With true the turbo part skips delivery and is fitted at once, which raises the rating.
        car.SetOwnedUpgradeStage(UpgradeType.Turbo, 3, true);
        Assert.Equal(premium - turbo3.price.PremiumCurrency, (int)PlayerData.PremiumCurrency);
        Assert.Equal(3, car.GetUsedUpgradeStage(UpgradeType.Turbo));
        Assert.False(car.IsUpgradeBeingDelivered(UpgradeType.Turbo, 3));
        Assert.True(car.GetRating() > rating);

        // A short delivery arrives by itself and is fitted.
        Upgrade intake3 = car.Data.GetUpgrade(UpgradeType.Intake, 3);
        int delay = intake3.deliveryDelay;
        try
        {
            // The shared upgrade data gets a delay of 2 for this test and is put back in the
            // finally block.
            intake3.deliveryDelay = 2;
            car.SetOwnedUpgradeStage(UpgradeType.Intake, 3, false);
            CarManager.Instance.RefreshPendingDeliveries();
            // Right after the refresh the part is still on its way and stage 2 stays fitted.
            Assert.Equal(2, car.GetUsedUpgradeStage(UpgradeType.Intake));
            Stopwatch watch = Stopwatch.StartNew();
            // Polls every 100 ms, running a 0.1 s frame each time, until stage 3 is fitted or 8 s
            // pass.
            while (car.GetUsedUpgradeStage(UpgradeType.Intake) != 3 && watch.Elapsed.TotalSeconds < 8)
            {
                Thread.Sleep(100);
                EngineHost.RunFrame(0.1f);
            }
            Assert.Equal(3, car.GetUsedUpgradeStage(UpgradeType.Intake));
        }
        finally
        {
            intake3.deliveryDelay = delay;
        }

        // Fitting an owned stage, and the quick tuning before a race that is undone afterwards.
        car.SetUsedUpgradeStage(UpgradeType.Turbo, 1);
        Assert.Equal(1, car.GetUsedUpgradeStage(UpgradeType.Turbo));
        car.SetUsedUpgradeStage(UpgradeType.Turbo, 3);
        // Records the fitted stages, lets the manager cap the car 10 rating points below its
        // current rating, then restores, which must bring the turbo back to stage 3.
        CarManager.Instance.RecordPreRaceUpgrades();
        int max = car.GetRating() - 10;
        CarManager.Instance.AutoAdjustCurrentPlayerCar(max);
        Assert.True(car.GetRating() <= max);
        CarManager.Instance.RestorePreRaceUpgrades();
        Assert.Equal(3, car.GetUsedUpgradeStage(UpgradeType.Turbo));

        // A reload from the save must keep the owned engine stage and the fitted turbo stage.
        CarManager.Instance.Load();
        car = CarManager.Instance.CurrentPlayerCar;
        Assert.Equal(3, car.GetMaxOwnedStage(UpgradeType.Engine));
        Assert.Equal(3, car.GetUsedUpgradeStage(UpgradeType.Turbo));
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void CarBoughtFromDealerIsDeliveredOrSkippedAndChosenInGarage()
    {
        Fresh();
        // The first buyable car with a delivery time; the funds cover exactly its premium price
        // plus the skip cost.
        CarData data = CarManager.Instance.GetCars(c => c.deliveryTime > 0 && c.buyable)[0];
        Fund(0, data.price.PremiumCurrency + data.deliverySkipCost);
        int cash = PlayerData.Cash;
        int premium = PlayerData.PremiumCurrency;
        Assert.True(PlayerData.TrySpendingCurrency(CurrencyType.Premium, data.price.PremiumCurrency));
        CarManager.Instance.BuyCar(data.id, true, 0, false);
        PromotionManager.Instance.CarBought(data);

        PlayerCar car = CarManager.Instance.GetPlayerCar(data.id);
        Assert.True(CarManager.Instance.IsCarOwned(data.id));
        Assert.True(car.IsBeingDelivered);
        // A car on its way is owned but not yet listed among its tier's cars, and only premium was
        // taken.
        Assert.DoesNotContain(car, CarManager.Instance.GetPlayerCarsByTier(data.tier));
        Assert.Equal(premium - data.price.PremiumCurrency, (int)PlayerData.PremiumCurrency);
        Assert.Equal(cash, (int)PlayerData.Cash);

        Assert.True(PlayerData.TrySpendingCurrency(CurrencyType.Premium, data.deliverySkipCost));
        // Paying the skip cost and skipping ends the delivery, and the car then shows up in its
        // tier.
        car.SkipDelivery();
        Assert.False(car.IsBeingDelivered);
        Assert.Contains(car, CarManager.Instance.GetPlayerCarsByTier(data.tier));

        // Switching the current car must survive a reload both ways, and the bought car loads as
        // delivered.
        string first = CarManager.Instance.GetPlayerCars()[0].carId;
        CarManager.Instance.CurrentPlayerCar = CarManager.Instance.GetPlayerCar(first);
        CarManager.Instance.Load();
        Assert.Equal(first, CarManager.Instance.CurrentPlayerCarId);
        CarManager.Instance.CurrentPlayerCar = CarManager.Instance.GetPlayerCar(data.id);
        CarManager.Instance.Load();
        Assert.Equal(data.id, CarManager.Instance.CurrentPlayerCarId);
        Assert.False(CarManager.Instance.CurrentPlayerCar.IsBeingDelivered);
    }

    [Fact]
    public void CustomisingRepaintsChangesDecalColourBuysDecalAndBodyKitAndKeepsThePlate()
    {
        Fresh();
        int customized = 0;
        // Counts PlayerCarCustomizedEvent; the handler is removed in the finally block because the
        // event is static.
        EventExtensions.EventDelegate counter = () => customized++;
        CarManager.PlayerCarCustomizedEvent += counter;
        try
        {
            PlayerCar car = CarManager.Instance.CurrentPlayerCar;
            CarData data = car.Data;
            car.SetColorId(data.colorIds[1]);
            CarManager.Instance.MarkPlayerCarCustomized();
            car.SetDecalColorId(2);

            CarDecalData decal = Array.Find(data.decals, d => d.price.HasCashPrice());
            CarPartGroupData kit = Array.Find(data.partGroups, p => p.price.HasCashPrice());
            // Spends all cash so the first decal purchase must fail.
            PlayerData.TrySpendingCurrency(CurrencyType.Cash, PlayerData.Cash);
            Assert.False(PlayerData.TrySpendingResources(decal.price));
            Assert.False(car.IsDecalOwned(decal.decalId));

            // Funds exactly the decal and kit cash prices, so cash ends at 0.
            Fund(decal.price.Cash + kit.price.Cash, 0);
            Assert.True(PlayerData.TrySpendingResources(decal.price));
            car.UnlockDecal(decal.decalId);
            car.SetCurrentDecal(decal.decalId);
            Assert.True(PlayerData.TrySpendingResources(kit.price));
            car.UnlockPartGroup(kit.id);
            car.SetCurrentPartGroup(kit.id);
            CarManager.Instance.MarkPlayerCarCustomized();
            Assert.Equal(0, (int)PlayerData.Cash);
            // Two explicit MarkPlayerCarCustomized calls give 2, so none of the other changes may
            // raise the event.
            Assert.Equal(2, customized);
            car.SetCustomPlateText("FAST 1");

            // After a reload the colour, decal colour, decal, kit, their ownership and the plate
            // text must all be read back from the save.
            CarManager.Instance.Load();
            car = CarManager.Instance.CurrentPlayerCar;
            Assert.Equal(data.colorIds[1], car.currentColorId);
            Assert.Equal(2, car.currentDecalColorId);
            Assert.Equal(decal.decalId, car.GetCurrentDecalId());
            Assert.True(car.IsDecalOwned(decal.decalId));
            Assert.Equal(kit.id, car.GetCurrentPartGroupId());
            Assert.True(car.IsPartGroupOwned(kit.id));
            Assert.Equal("FAST 1", car.customPlateText);
        }
        finally
        {
            CarManager.PlayerCarCustomizedEvent -= counter;
        }
    }

    [Fact]
    public void FuelIsSpentRegainedRefilledAndMechanicBoostsRaces()
    {
        Fresh();
        MechanicData mechanic = GameData.instance.mechanic;
        // Spending 3 from a full tank starts the refill timer, whose next refill is at most one
        // period away.
        Assert.True(PlayerData.TrySpendingFuel(3, false));
        Assert.Equal(PlayerData.MaxFuel - 3, (int)PlayerData.Fuel);
        int next = FreeFuelTimer.Instance.NextRefillSeconds;
        Assert.InRange(next, 1, FreeFuelTimer.Instance.GetRefillTime());

        // Two refill periods pass while the game is closed.
        int period = FreeFuelTimer.Instance.GetRefillTime();
        // The timer is destroyed and a frame run so the object is gone before the closed-game gap
        // is faked.
        UnityEngine.Object.Destroy(FreeFuelTimer.Instance.gameObject);
        EngineHost.RunFrame();
        // The next refill is stored as due period + 1 seconds ago, so that one and the one a
        // period later, 1 s ago, have both passed: 3 missing units minus 2 refills leaves MaxFuel
        // - 1.
        PlayerPrefs.SetString("FreeFuelNext", DateTime.Now.AddSeconds(-period - 1).Ticks.ToString());
        FreeFuelTimer.Create();
        Assert.Equal(PlayerData.MaxFuel - 1, (int)PlayerData.Fuel);

        // Empty tank: the one free refill (as the main menu gives it), then a refill bought with premium.
        Assert.True(PlayerData.TrySpendingFuel(PlayerData.Fuel, false));
        Assert.False(PlayerData.CanSpendFuel(1));
        Assert.False(PromotionManager.Instance.FreeFuelRefillUsed);
        PromotionManager.Instance.MarkFreeFuelUsed();
        PlayerData.RefillFuel();
        // Reloading the promotions must keep the free refill marked as used.
        PromotionManager.Instance.Load();
        Assert.True(PromotionManager.Instance.FreeFuelRefillUsed);
        Assert.True(PlayerData.IsFuelFull());

        PlayerData.TrySpendingFuel(PlayerData.Fuel, false);
        // Funds exactly the full refill cost.
        Fund(0, mechanic.fullRefillCost);
        int premium = PlayerData.PremiumCurrency;
        Assert.True(PlayerData.TrySpendingCurrency(CurrencyType.Premium, mechanic.fullRefillCost));
        PlayerData.RefillFuel();
        Assert.Equal(premium - mechanic.fullRefillCost, (int)PlayerData.PremiumCurrency);
        Assert.Equal(PlayerData.MaxFuel, (int)PlayerData.Fuel);

        MechanicHelpData boost = mechanic.boosts[1];
        Fund(0, boost.premiumCost);
        Assert.True(PlayerData.TrySpendingCurrency(CurrencyType.Premium, boost.premiumCost));
        // Buying the second boost sets its race count; the current car then races boosted, and one
        // spent race is kept after a reload.
        PlayerData.SetMechanicRaces(boost.raceCount);
        Assert.True(CarManager.Instance.CurrentPlayerCar.GetParams().isBoosted);
        PlayerData.SpendMechanicRace();
        PlayerData.Load();
        Assert.Equal(boost.raceCount - 1, (int)PlayerData.MechanicRaces);
    }

    [Fact]
    public void PaidTankBossCarAndStarterPackAreGrantedOnceAndRestoredWithoutCounting()
    {
        Fresh();
        PromotionManager promos = PromotionManager.Instance;
        promos.ClearStarterPack();
        // A new starter pack offer must end within 5 s of its full time.
        promos.GetNewStarterPack();
        string packId = promos.currentStarterPackId;
        StarterPackData pack = GameData.instance.shopData.GetStarterPack(packId);
        Assert.InRange(promos.SecondsUntilCurrentPackEnd, pack.time - 5, pack.time);
        ShopData.BossCarShopItem boss = GameData.instance.shopData.bossItems[0];
        try
        {
            // With AppStore.Paid false these purchases grant nothing: the tank stays at 10 and the
            // boss car is not owned.
            StoreManager.Instance.PurchaseItem("ext_fuel");
            StoreManager.Instance.PurchaseItem(boss.id);
            Assert.Equal(10, PlayerData.MaxFuel);
            Assert.False(CarManager.Instance.IsCarOwned(boss.carId));

            // From here purchases complete: the tank grows from 10 to 15 and is filled, and the
            // boss car arrives without delivery.
            AppStore.Paid = true;
            float spent = StoreManager.totalPurchasedCost;
            int bought = GameSessionInfo.iapsBought;
            StoreManager.Instance.PurchaseItem("ext_fuel");
            Assert.Equal(15, PlayerData.MaxFuel);
            Assert.Equal(15, (int)PlayerData.Fuel);
            StoreManager.Instance.PurchaseItem(boss.id);
            Assert.True(CarManager.Instance.IsCarOwned(boss.carId));
            Assert.False(CarManager.Instance.GetPlayerCar(boss.carId).IsBeingDelivered);

            int cash = PlayerData.Cash;
            int premium = PlayerData.PremiumCurrency;
            StoreManager.Instance.PurchaseItem(packId);
            StoreManager.Instance.PurchaseItem("gold_1");
            ShopData shop = GameData.instance.shopData;
            int gold = shop.GetNormalItem("gold_1").amount.PremiumCurrency;
            // The pack's two currency rewards are summed and gold_1 adds its premium amount; four
            // purchases count, and the spent total grows by their four reference prices, compared
            // to 3 decimals.
            int packCash = pack.currency1.GetReward().Cash + pack.currency2.GetReward().Cash;
            int packPremium = pack.currency1.GetReward().PremiumCurrency + pack.currency2.GetReward().PremiumCurrency;
            Assert.Equal(cash + packCash, (int)PlayerData.Cash);
            Assert.Equal(premium + packPremium + gold, (int)PlayerData.PremiumCurrency);
            Assert.Equal(pack.HasUnlimitedFuel(), PlayerData.UnlimitedFuel);
            Assert.Equal(bought + 4, GameSessionInfo.iapsBought);
            Assert.Equal(spent + shop.GetIAPData("ext_fuel").referencePrice + shop.GetIAPData(boss.id).referencePrice
                + shop.GetIAPData(packId).referencePrice + shop.GetIAPData("gold_1").referencePrice, StoreManager.totalPurchasedCost, 3);
            // The purchase rotates the offer to the pack that now fits the player.
            Assert.True(promos.HasNewStarterPackPending());
            Assert.NotEqual(packId, promos.newStarterPackId);

            // On a fresh save the store gives back the tank and the boss car, not the consumed gold.
            Fresh();
            cash = PlayerData.Cash;
            premium = PlayerData.PremiumCurrency;
            bought = GameSessionInfo.iapsBought;
            spent = StoreManager.totalPurchasedCost;
            // Restoring grants the tank and boss car again but no currency, purchase count or
            // spending.
            StoreManager.Instance.RestorePurchases();
            Assert.Equal(15, PlayerData.MaxFuel);
            Assert.True(CarManager.Instance.IsCarOwned(boss.carId));
            Assert.Equal(cash, (int)PlayerData.Cash);
            Assert.Equal(premium, (int)PlayerData.PremiumCurrency);
            Assert.Equal(bought, GameSessionInfo.iapsBought);
            Assert.Equal(spent, StoreManager.totalPurchasedCost);
        }
        finally
        {
            // Turns the paid store off and restarts so later tests start without the bought items.
            AppStore.Paid = false;
            Fresh();
        }
    }

    [Fact]
    public void StarterPackOfferExpiresAndIsRenewedWhenATierIsFinished()
    {
        Fresh();
        PromotionManager promos = PromotionManager.Instance;
        promos.ClearStarterPack();
        promos.GetNewStarterPack();
        Assert.True(promos.HasStarterPackActive());
        // An offer 10 s past its end is still active after a save and load, with negative seconds
        // left.
        promos.SecondsUntilCurrentPackEnd = -10;
        promos.Save();
        promos.Load();
        Assert.True(promos.HasStarterPackActive());
        Assert.True(promos.SecondsUntilCurrentPackEnd < 0);

        // Finishing tier 2 renews the offer's time and sets the prompt counter to 2, which two
        // decrements bring to 0.
        promos.MarkTierFinished(2);
        Assert.True(promos.SecondsUntilCurrentPackEnd > 0);
        Assert.Equal(2, promos.starterPackPromptCounter);
        promos.DecrementStarterPackCounter();
        promos.DecrementStarterPackCounter();
        Assert.Equal(0, promos.starterPackPromptCounter);
        promos.ClearStarterPack();
        Assert.False(promos.HasStarterPackActive());
    }

    [Fact]
    public void DealerPromotionDiscountsACarAndRerollsOnANewDay()
    {
        Fresh();
        PromotionManager promos = PromotionManager.Instance;
        string promoCar = promos.GetNormalPromoCar(1);
        CarData car = CarManager.Instance.GetCar(promoCar);
        Assert.Equal(1, car.tier);
        Assert.True(car.price.HasCashPrice());
        // Tier 1 discounts are 15 percent for a second argument of 1 and 25 percent for 2.
        Assert.Equal(0.15f, promos.GetNormalPromoDiscount(1, 1), 3);
        Assert.Equal(0.25f, promos.GetNormalPromoDiscount(1, 2), 3);
        // The special promotions' sort needs a car to compare equal to itself.
        Assert.Equal(0, PromotionManager.CompareCarsForSpecialPromos(car, car, 1));

        // The Promos save is a string dictionary; dating it yesterday and loading makes the
        // manager reroll and store today's date.
        Dictionary<string, string> save = SaveManager.Instance.GetString("Promos").ParseStringToDictionary();
        string yesterday = DateTime.Now.AddDays(-1).Ticks.ToString();
        save["date"] = yesterday;
        SaveManager.Instance.SetString("Promos", save.DictionaryToString());
        promos.Load();
        string date = SaveManager.Instance.GetString("Promos").ParseStringToDictionary()["date"];
        Assert.NotEqual(yesterday, date);
        Assert.Equal(DateTime.Now.Date, new DateTime(long.Parse(date)).Date);
    }

    [Fact]
    public void XpLevelsUpAndTheLevelRewardIsGranted()
    {
        Fresh();
        PlayerLevelData first = GameData.instance.GetLevelData(1);
        // Two fuel units are spent so the full-tank check shows whether the level's refillFuel was
        // applied.
        PlayerData.TrySpendingFuel(2, false);
        // Seven XP beyond the first level leaves a level pending; awarding it gives level 2 with 7
        // XP carried over.
        PlayerData.AddExp(first.xpToNextLevel + 7);
        Assert.True(PlayerData.IsLevelPending());
        int premium = PlayerData.PremiumCurrency;

        PlayerLevelData awarded = PlayerData.AwardLevel();
        PlayerData.Load();
        Assert.Equal(2, (int)PlayerData.Level);
        Assert.Equal(7, (int)PlayerData.Xp);
        Assert.Equal(first.refillFuel, PlayerData.IsFuelFull());

        // The popup is built bare, so its displays and groups are set by hand before Show.
        GameObject go = new GameObject("PopupLevel");
        PopupLevel popup = go.AddComponent<PopupLevel>();
        popup.levelDisplay = new GameObject().AddComponent<TextMesh>();
        popup.rewardDisplay = new GameObject().AddComponent<TextMesh>();
        popup.rewardGroup = new GameObject();
        popup.fuelRefillGroup = new GameObject();
        bool done = false;
        popup.Show(PlayerData.Level, awarded, () => done = true);
        // By the time Show returns the level's premium reward is credited; escape then closes the
        // popup, runs the callback and clears the pending level.
        Assert.Equal(premium + first.reward, (int)PlayerData.PremiumCurrency);
        popup.EscapeButtonAction();
        Assert.True(done);
        Assert.False(PlayerData.IsLevelPending());
        UnityEngine.Object.Destroy(go);
    }

    [Fact]
    public void DailyRewardOncePerDayTasksCountAndPayDailyRaceCoolsDown()
    {
        Fresh();
        DailyRewardsManager rewards = DailyRewardsManager.Instance;
        // Last claimed two days ago, so today's reward is open; the second claim on the same day
        // pays nothing.
        rewards.lastRedeemedDate = DateTime.UtcNow.AddDays(-2);
        Assert.True(rewards.CanClaimForToday());
        DailyReward first = rewards.currentRewards[0];
        Assert.Equal(DailyRewardType.CurrencyCash, first.type);
        int cash = PlayerData.Cash;
        rewards.ClaimCurrentReward();
        rewards.ClaimCurrentReward();
        Assert.Equal(cash + first.amount, (int)PlayerData.Cash);
        Assert.False(rewards.CanClaimForToday());
        // A reload keeps the day at 1 and the claim closed, and the debug reset reopens it.
        rewards.Load();
        Assert.Equal(1, rewards.currentDay);
        Assert.False(rewards.CanClaimForToday());
        rewards.DebugResetDailyCooldown();
        Assert.True(rewards.CanClaimForToday());
        // A car on the calendar joins the player's cars.
        rewards.currentRewards = new[] { first, new DailyReward { type = DailyRewardType.Car, id = "2" }, first };
        Assert.False(CarManager.Instance.IsCarOwned("2"));
        rewards.ClaimCurrentReward();
        Assert.True(CarManager.Instance.IsCarOwned("2"));
        // A claim at 00:30 belongs to the day before the 01:00 reset, so the next opens at 01:00.
        rewards.lastRedeemedDate = DateTime.UtcNow.AddHours(-1).Date.AddMinutes(30);
        // At 10:00 UTC the value is today's 00:30, before today's reset, so the claim is open.
        Assert.True(rewards.CanClaimForToday());

        DailyTasksManager tasks = DailyTasksManager.Instance;
        // Each fuel unit spent counts once on the SpendFuel task, and one customisation completes
        // the Customize task.
        DailyTask customize = tasks.Tasks.Find(t => t.type == DailyTaskType.Customize);
        DailyTask fuel = tasks.Tasks.Find(t => t.type == DailyTaskType.SpendFuel);
        int fuelCount = fuel.counter;
        PlayerData.TrySpendingFuel(1, false);
        Assert.Equal(fuelCount + 1, fuel.counter);
        CarManager.Instance.MarkPlayerCarCustomized();
        Assert.Equal(DailyTaskStatus.Completed, customize.status);
        Assert.True(tasks.AnyRewardsToCollect());
        // The adjusted pay is above the task's base reward; collecting twice pays once, and the
        // collected status survives a reload.
        int pay = tasks.GetAdjustedRewards(customize)[0].quantity;
        Assert.True(pay > customize.Data.rewards[0].quantity);
        cash = PlayerData.Cash;
        tasks.CollectReward(DailyTaskType.Customize);
        tasks.CollectReward(DailyTaskType.Customize);
        Assert.Equal(cash + pay, (int)PlayerData.Cash);
        Assert.Equal(DailyTaskStatus.RewardCollected, customize.status);
        tasks.Load();
        Assert.Equal(DailyTaskStatus.RewardCollected, customize.status);

        DailyManager daily = DailyManager.Instance;
        // Losing the last day's race, then the next day coming while the game is open, starts the chain anew.
        daily.DebugSetDay(daily.GetMaxStep() - 1);
        daily.RaceFinished(false);
        // The chain start date is private, so reflection moves it back a day and calls the private
        // Refresh, as a day change would.
        FieldInfo start = typeof(DailyManager).GetField("dailyChainStartDate", BindingFlags.Instance | BindingFlags.NonPublic);
        start.SetValue(daily, ((DateTime)start.GetValue(daily)).AddDays(-1));
        typeof(DailyManager).GetMethod("Refresh", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(daily, null);
        Assert.Equal(0, daily.CurrentRaceIndex);
        Assert.Same(daily.races[0], daily.GetCurrentRace());

        int day = daily.CurrentRaceIndex;
        // Losing leaves the day ActiveFailed with the race's cooldown running; winning then
        // completes the day with a cooldown of at most one day.
        daily.RaceFinished(false);
        Assert.False(daily.CanRace());
        Assert.Equal(DailyState.ActiveFailed, daily.GetStateForDay(day));
        Assert.InRange(daily.CooldownSeconds, daily.GetCurrentRace().cooldownSeconds - 5, daily.GetCurrentRace().cooldownSeconds);
        daily.RaceFinished(true);
        Assert.Equal(DailyState.Completed, daily.GetStateForDay(day));
        Assert.InRange(daily.CooldownSeconds, 0, 24 * 3600);
        // The race may not be both open and cooling down.
        Assert.False(daily.CanRace() && daily.CooldownSeconds > 0);
    }

    [Fact]
    public void AchievementsUnlockOnTheirConditionsAndStayAfterReload()
    {
        Fresh();
        AchievementManager achievements = AchievementManager.Instance;
        // The spent total is zeroed so earlier tests' spending does not count; 400000 stays below
        // the threshold and a total of 500001 reaches it.
        achievements.cashSpentOnUpgrades = 0;
        achievements.UpgradeCashSpent(400000);
        Assert.False(achievements.achievements["13"].unlocked);
        achievements.UpgradeCashSpent(100001);
        Assert.True(achievements.achievements["13"].unlocked);

        // A reset after one ideal start means two more are not enough, and a third in a row
        // unlocks achievement 2.
        achievements.idealStartStreak = 0;
        achievements.AddIdealStart();
        achievements.ResetStartStreak();
        achievements.AddIdealStart();
        achievements.AddIdealStart();
        Assert.False(achievements.achievements["2"].unlocked);
        achievements.AddIdealStart();
        Assert.True(achievements.achievements["2"].unlocked);

        // After a reload both stay unlocked, while achievement 9, never triggered here, stays
        // locked.
        achievements.Load();
        Assert.True(achievements.achievements["13"].unlocked);
        Assert.True(achievements.achievements["2"].unlocked);
        Assert.False(achievements.achievements["9"].unlocked);
    }

    [Fact]
    public void OptionsCreditsAndFirstRunNameAreKept()
    {
        Fresh();
        try
        {
            // Each option is set, then reloaded from the save.
            Options.MusicEnabled = false;
            Options.SoundEnabled = true;
            Options.NotificationsEnabled = false;
            Options.Load();
            Assert.False(Options.MusicEnabled);
            Assert.True(Options.SoundEnabled);
            Assert.False(Options.NotificationsEnabled);
            // Mute drops the sound volume to 0, and unmuting brings it back to 1.
            Options.Mute = true;
            Assert.Equal(0f, Options.SoundVolume);
            Options.Mute = false;
            Assert.Equal(1f, Options.SoundVolume);

            LocalizationManager.ForceEnglish = true;
            Assert.Equal("en", LocalizationManager.CurrentLangId);
        }
        finally
        {
            // Options and forced English are reset in the finally block so later tests start from
            // the defaults.
            Options.Reset();
            Options.Save();
            LocalizationManager.ForceEnglish = false;
        }

        // The credits window gets a bare label and roller, and Show must fill the label with
        // GameData's joined credits.
        GameObject go = new GameObject("Credits");
        CreditsWindow credits = go.AddComponent<CreditsWindow>();
        credits.label = new GameObject().AddComponent<TMPro.TextMeshPro>();
        credits.roller = new GameObject().AddComponent<VerticalRoller>();
        credits.Show();
        Assert.Equal(GameData.instance.creditsJoined, credits.label.text);
        credits.EscapeButtonAction();
        UnityEngine.Object.Destroy(go);

        // With no tutorial in the save the tutorial waits at ChooseName; the finished step and the
        // chosen name must both survive a reload.
        Fresh(false);
        Assert.Equal(TutorialStep.ChooseName, TutorialManager.Instance.Step);
        TutorialManager.Instance.TutorialEventCompleted(TutorialEvent.NameChosen);
        PlayerData.SetName("Rico");
        TutorialManager.Instance.Load();
        PlayerData.Load();
        Assert.True(TutorialManager.Instance.StepIsDone(TutorialStep.ChooseName));
        Assert.Equal("Rico", PlayerData.Name);
    }
}
