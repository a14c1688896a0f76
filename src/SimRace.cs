using System;
using UnityEngine;

// The fixed-timestep race of the cars on the track: a revving phase, then racing until every car
// has crossed the target distance. Times are kept from the moment the race proper starts.
[Serializable]
public class SimRace
{
  public enum Phase { Idle, Revving, Racing, Finished }

  public FInt TimeStep = GameUtils.SimRaceTimestep;
  public FInt revvingTime = 3;

  public Car[] cars = new Car[0];
  public Phase phase;
  public FInt totalTime;

  FInt targetDistance = (FInt)GameUtils.QuarterMileInCentimeters / 100;
  FInt raceStartTime;
  bool[] finished = new bool[0];
  FInt[] finishTimes = new FInt[0];
  FInt[] finishSpeeds = new FInt[0];

  public void SetupCars(CarEngineParams[] engineParams) {
    for(int i = 0; i < engineParams.Length; i++) {
      SetupCar(i, engineParams[i]);
    }
  }

  public void SetupCar(int index, CarEngineParams engineParams) {
    if(cars.Length <= index) {
      Array.Resize(ref cars, index + 1);
      Array.Resize(ref finished, index + 1);
      Array.Resize(ref finishTimes, index + 1);
      Array.Resize(ref finishSpeeds, index + 1);
    }
    var car = new Car();
    car.index = index;
    car.Setup(engineParams);
    car.Reset();
    cars[index] = car;
  }

  public void SetAllAI() {
    foreach(var car in cars) {
      car.SetupForAI();
    }
  }

  public void SetTargetDistanceInCentimeters(int centimeters) {
    targetDistance = (FInt)centimeters / 100;
  }

  public bool IsTimestepValid() {
    return TimeStep > FInt.ZeroF;
  }

  public void ResetRace() {
    phase = Phase.Idle;
    totalTime = FInt.ZeroF;
    raceStartTime = FInt.ZeroF;
    for(int i = 0; i < cars.Length; i++) {
      cars[i].Reset();
      finished[i] = false;
      finishTimes[i] = FInt.ZeroF;
      finishSpeeds[i] = FInt.ZeroF;
    }
  }

  public void StartRace() {
    ResetRace();
    phase = Phase.Revving;
    foreach(var car in cars) {
      car.RevvingStarted();
    }
  }

  public void Tick() {
    if(phase == Phase.Idle) {
      return;
    }
    totalTime += TimeStep;
    if(phase == Phase.Revving && totalTime >= revvingTime) {
      phase = Phase.Racing;
      raceStartTime = totalTime;
      foreach(var car in cars) {
        car.RaceStarted(totalTime);
      }
    }

    for(int i = 0; i < cars.Length; i++) {
      var car = cars[i];
      FInt lastPosition = car.position;
      car.Tick(TimeStep, totalTime);
      if(phase != Phase.Revving && !finished[i] && car.position >= targetDistance) {
        // the moment the line was crossed, between the last tick and this one
        FInt part = (targetDistance - lastPosition) / (car.position - lastPosition);
        finished[i] = true;
        finishTimes[i] = totalTime - TimeStep + TimeStep * part - raceStartTime;
        finishSpeeds[i] = car.Speed;
      }
    }

    if(phase == Phase.Racing && Array.TrueForAll(finished, f => f)) {
      phase = Phase.Finished;
    }
  }

  public bool IsRacerFinished(int index) {
    return finished[index];
  }

  public int GetFinishTime(int index) {
    return (finishTimes[index] * 1000).ToInt();
  }

  public float GetFinishSpeed(int index) {
    return finishSpeeds[index].ToFloat();
  }

  // Time in milliseconds from the start until the car first reached the speed, 0 if it has not yet.
  public int GetTimeToSpeed(int index, FInt speed) {
    foreach(var frame in cars[index].carFrames) {
      if(frame.speed >= speed && frame.totalTime > raceStartTime) {
        return ((frame.totalTime - raceStartTime) * 1000).ToInt();
      }
    }
    return 0;
  }

  // Race time in milliseconds, with the time not yet simulated since the last tick added.
  public int GetRaceTime(FInt leftover) {
    if(phase == Phase.Idle || phase == Phase.Revving) {
      return 0;
    }
    return ((totalTime + leftover - raceStartTime) * 1000).ToInt();
  }

  public SimRace Clone() {
    var clone = (SimRace)MemberwiseClone();
    clone.cars = Array.ConvertAll(cars, c => c.Clone());
    clone.finished = (bool[])finished.Clone();
    clone.finishTimes = (FInt[])finishTimes.Clone();
    clone.finishSpeeds = (FInt[])finishSpeeds.Clone();
    return clone;
  }
}
