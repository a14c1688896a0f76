using System;

// The race being run or just finished: what is raced, with which cars, and the results and
// rewards once it ends. The menu sets it up, the race scene fills in results, the menu pays out.
public class Race
{
    public static Race current { get; set; }

    public RaceData raceData;
    public CarParams playerCarParams;
    public Opponent opponent;

    public Result playerResult = new Result();
    public Result opponentResult = new Result();

    public bool isDebug;
    public bool forfeited { get; set; }
    public bool quitToShop { get; set; }
    public bool quitByDisconnect { get; set; }

    public class Result
    {
        public int perfectShifts;
        public bool perfectStart;
        public int earlyShifts;
        public int lateShifts;
        public float finishSpeed;
        public int timeMillis;
        public int? timeTo60Millis;
        public int? timeTo100Millis;
        public SimCarReplay replay;
    }

    Race(RaceData raceData, CarParams playerCarParams, Opponent opponent)
    {
        this.raceData = raceData;
        this.playerCarParams = playerCarParams;
        this.opponent = opponent;
    }

    Race(RaceData raceData, CarParams playerCarParams) : this(raceData, playerCarParams, NewOpponent(raceData))
    {
    }

    static Opponent NewOpponent(RaceData raceData)
    {
        Opponent o = raceData.GetOpponent();
        if (o == null)
        {
            return null;
        }
        o = o.Clone();
        o.RefreshColor();
        o.RefreshDecal();
        o.RefreshName();
        return o;
    }

    public static void SetNew(RaceData raceData, CarParams playerCarParams)
    {
        current = new Race(raceData, playerCarParams);
    }

    // The daily chase is raced with the current car, never boosted by the mechanic.
    public static void SetNewDailyRace(RaceData raceData)
    {
        CarParams carParams = CarManager.Instance.CurrentPlayerCar.GetParams();
        carParams.isBoosted = false;
        current = new Race(raceData, carParams);
    }

    public static void SetDebug(RaceData raceData, CarParams playerCarParams)
    {
        current = new Race(raceData, playerCarParams);
        current.isDebug = true;
    }

    // The same race again against the same opponent, with the results cleared.
    public static void SetRestart()
    {
        Race race = new Race(current.raceData, current.playerCarParams, current.opponent);
        race.isDebug = current.isDebug;
        current = race;
    }

    public RaceVariant RaceVariant
    {
        get { return isDebug ? RaceVariant.Debug : raceData.Variant; }
    }

    public void SetPlayerResult(Result result)
    {
        playerResult = result;
    }

    public void SetOpponentResult(Result result)
    {
        opponentResult = result;
    }

    public bool HasPlayerWon()
    {
        return !forfeited && (opponent == null || playerResult.timeMillis < opponentResult.timeMillis);
    }

    // Ideal start and shift bonuses are paid in versus currency in versus races, else in cash.
    CurrencyType BonusCurrency
    {
        get { return raceData.Variant == RaceVariant.Versus ? CurrencyType.Versus : CurrencyType.Cash; }
    }

    public Reward GetBaseReward()
    {
        return HasPlayerWon() ? raceData.winReward : raceData.loseReward;
    }

    public Reward GetIdealShiftReward()
    {
        return Reward.WithCurrency(BonusCurrency, playerResult.perfectShifts * raceData.idealShiftCashBonus);
    }

    public Reward GetIdealStartReward()
    {
        return Reward.WithCurrency(BonusCurrency, playerResult.perfectStart ? raceData.idealStartCashBonus : 0);
    }

    // A won race pays the bonus of the player's decal and the win reward of its body kit.
    public Reward GetDecalReward()
    {
        Reward reward = new Reward();
        if (!HasPlayerWon() || raceData.Variant == RaceVariant.Daily)
        {
            return reward;
        }
        CarDecalData decal = playerCarParams.GetCarDecal();
        if (decal != null)
        {
            reward += Reward.WithCash(decal.cashBonus);
        }
        CarPartGroupData partGroup = playerCarParams.GetCarPartGroup();
        if (partGroup != null)
        {
            reward += partGroup.winReward;
        }
        return reward;
    }

    // A won versus race returns the player's stake and pays the opponent's.
    public Reward GetBetReward()
    {
        VersusRaceData versusData = raceData as VersusRaceData;
        if (versusData == null || !HasPlayerWon())
        {
            return new Reward();
        }
        return Reward.WithCurrency(CurrencyType.Versus, versusData.betValue * 2);
    }

    public Reward GetTotalReward()
    {
        return GetBaseReward() + GetIdealShiftReward() + GetIdealStartReward() + GetDecalReward() + GetBetReward();
    }

    public override string ToString()
    {
        return string.Format("[Race: raceData={0}, playerCarParams={1}, opponent={2}, won={3}]", raceData, playerCarParams, opponent, HasPlayerWon());
    }
}
