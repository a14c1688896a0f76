using System;
using UnityEngine;

// Times a car alone over a race distance with the same SimRace and AI that races use.
[Serializable]
public class GameSimulator
{
    public CarParams carParams;
    public RaceDistance distance = RaceDistance.Quarter;
    public int rating = -1;
    public int maxSimulatedSeconds = 300;

    SimRace simRace = new SimRace();

    public Car SimCar { get { return simRace.cars[0]; } }

    public void Setup(CarParams carParams, RaceDistance distance, int rating = -1)
    {
        this.carParams = carParams;
        this.distance = distance;
        this.rating = rating;
        ForceRefreshStats();
    }

    public void ForceRefreshStats()
    {
        SetupRace(100, null);
    }

    void SetupRace(int baseEngineMultPercent, CarAIOptions options)
    {
        // a target rating makes the car as strong as an opponent of that rating
        int powerMultPercent = rating > 0 ? GameUtils.GetPowerMultiplierPercent(carParams.Rating, rating) : carParams.TotalPowerMultPercent;
        simRace = new SimRace();
        simRace.SetupCar(0, carParams.GetEngineParams(powerMultPercent, baseEngineMultPercent));
        simRace.cars[0].SetupForAI(options);
        simRace.SetTargetDistanceInCentimeters(distance == RaceDistance.Quarter ? GameUtils.QuarterMileInCentimeters : GameUtils.HalfMileInCentimeters);
    }

    // Milliseconds the car takes over the distance with its engine at the given percent of its power.
    public int SimulateCompletionTime(int baseEngineMultPercent, CarAIOptions options)
    {
        SetupRace(baseEngineMultPercent, options);
        simRace.StartRace();
        int maxTicks = (maxSimulatedSeconds / simRace.TimeStep).ToInt();
        for (int i = 0; i < maxTicks && !simRace.IsRacerFinished(0); i++)
        {
            simRace.Tick();
        }
        return simRace.IsRacerFinished(0) ? simRace.GetFinishTime(0) : int.MaxValue;
    }

    // The engine percent whose completion time comes closest to the reference time.
    public int FindBestEngineMult(int refTime)
    {
        int low = 10, high = 300;
        while (high - low > 1)
        {
            int mid = (low + high) / 2;
            if (SimulateCompletionTime(mid, null) > refTime)
            {
                low = mid;
            }
            else
            {
                high = mid;
            }
        }
        int lowDiff = Math.Abs(SimulateCompletionTime(low, null) - refTime);
        int highDiff = Math.Abs(SimulateCompletionTime(high, null) - refTime);
        return lowDiff < highDiff ? low : high;
    }
}
