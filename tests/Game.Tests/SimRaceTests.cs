/*
 * Runs the car simulation on its own, without scenes: two AI cars with identical engines that
 * differ only in power race a set distance tick by tick. One test checks the stronger car finishes
 * first with plausible times and speeds; the other checks that a race cloned mid-run finishes
 * exactly like the original.
 */
using Xunit;

public class SimRaceTests
{
    /// <summary>
    /// Six gears share the same RPM thresholds but have rising speed windows, from 0 to 3000 in
    /// first up to 9000 to 15000 in sixth.
    /// </summary>
    static CarEngineParams Params(int power)
    {
        var profile = new EngineProfile();
        int[] minSpeeds = { 0, 0, 3000, 5000, 7000, 9000 };
        int[] maxSpeeds = { 3000, 4500, 7000, 9500, 12000, 15000 };
        profile.gearData = new EngineProfile.GearData[minSpeeds.Length];
        for (int i = 0; i < minSpeeds.Length; i++)
        {
            profile.gearData[i] = new EngineProfile.GearData
            {
                minRPM = 1000, EarlyRPM = 4500, GoodRPM = 5800, PerfectRPM = 6600, OverRPM = 7300, maxRPM = 8000,
                minSpeed = minSpeeds[i], maxSpeed = maxSpeeds[i]
            };
        }
        return new CarEngineParams
        {
            stats = new StatGroup(power, 2679, 3174, 510, 3, 100),
            powerMultiplier = FInt.OneF,
            engineProfile = profile,
            revPower = 3000
        };
    }

    /// <summary>
    /// Ticks until the race is Finished or 64 * 120 = 7680 ticks have run.
    /// </summary>
    static SimRace Run(int centimeters, int playerPower, int opponentPower)
    {
        var race = new SimRace();
        race.SetupCars(new[] { Params(playerPower), Params(opponentPower) });
        race.SetAllAI();
        race.SetTargetDistanceInCentimeters(centimeters);
        race.StartRace();
        for (int i = 0; i < 64 * 120 && race.phase != SimRace.Phase.Finished; i++)
        {
            race.Tick();
        }
        return race;
    }

    [Fact]
    public void MorePowerfulCarFinishesFirst()
    {
        // Car 0 has power 215 and car 1 has 260, so car 1 must have the lower finish time.
        var race = Run(GameUtils.QuarterMileInCentimeters, 215, 260);

        Assert.Equal(SimRace.Phase.Finished, race.phase);
        int slow = race.GetFinishTime(0), fast = race.GetFinishTime(1);
        Assert.InRange(slow, 5000, 60000);
        Assert.True(fast < slow, $"{fast} should beat {slow}");
        Assert.True(race.GetFinishSpeed(0) > 60);
        // The AI-driven car 0 gets a perfect start.
        Assert.True(race.cars[0].HadPerfectStart());
        Assert.True(race.GetTimeToSpeed(0, (FInt)60) > 0);
    }

    [Fact]
    public void CloneFinishesLikeTheRaceItCopies()
    {
        var race = new SimRace();
        race.SetupCars(new[] { Params(215), Params(215) });
        race.SetAllAI();
        race.StartRace();
        // 320 ticks into the race, then cloned.
        for (int i = 0; i < 64 * 5; i++) race.Tick();
        var clone = race.Clone();
        while (!clone.IsRacerFinished(1)) clone.Tick();
        while (!race.IsRacerFinished(1)) race.Tick();
        // Both copies run to the finish separately and must give the same finish time, so the
        // clone carries all the race state.
        Assert.Equal(race.GetFinishTime(1), clone.GetFinishTime(1));
    }
}
