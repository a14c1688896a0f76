/*
 * Drives a Car's input either from recorded input frames or from simple rules. While revving, it
 * re-decides the throttle every 0.25 to 0.5 s from whether RPM is below the first gear's target.
 * After the start, it shifts up at each gear's target RPM and starts nitro in second gear. Init
 * fixes the target RPMs once and must run before Tick.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;
using System.Collections.Generic;

[Serializable]
public class CarAI
{
  [NonSerialized]
  public Car car;
  public bool IsReplaying { get { return isReplaying; } }
  public List<CarInputFrame> ReplayFrames { get { return replayFrames; } }

  int[] changeRPMs;
  bool revving;
  bool started;
  bool initialized;

  bool isThrottling;
  FInt revRefreshTime;

  [SerializeField, ReadOnly]
  bool isReplaying;
  [SerializeField, ReadOnly]
  List<CarInputFrame> replayFrames;
  CarAIOptions options = new CarAIOptions();

  public void Init(Car car, CarAIOptions options) {
    // Later Init calls are ignored, so the first car, options and RPM targets stay.
    if(!initialized) {
      this.car = car;

      if(options != null) {
        this.options = options;
      }

      changeRPMs = car.GetPerfectShiftRPMs();
      initialized = true;
    }
  }

  public void StartedRevving() {
    revving = true;
    CheckForThrottle();
  }

  public void RaceStarted() {
    revving = false;
    started = true;
    if(!car.IsReplaying) {
      if(options.perfectStart) {
        car.ForcePerfectStartRPM();
      } else if(options.maxRPMStart) {
        car.ForceMaxStartRPM();
      }
    }
  }

  public void SetReplay(List<CarInputFrame> inputFrames) {
    this.replayFrames = inputFrames;
    isReplaying = true;
  }

  public void ClearReplay() {
    replayFrames = null;
    isReplaying = false;
  }

  public void Tick(FInt deltaTime, FInt totalTime, FInt rpm) {
    if(isReplaying) {
      // A linear search on every tick for the frame recorded at the car's current frame number;
      // with no match, the car keeps its previous input.
      var frame = replayFrames.Find(f => f.frame == car.framesPlayed);
      if(frame != null) {
        car.SetCurrentInput(frame);
      }
    } else if(revving) {
      car.SetThrottle(isThrottling);
      revRefreshTime -= deltaTime;
      if(revRefreshTime <= 0) {
        CheckForThrottle();
      }
    } else if(started) {
      if(car.RPM >= changeRPMs[car.GearNum]) {
        car.ShiftUp();
      } else if(rpm > car.CurrentGear.perfectMaxRPM) {
        car.ShiftUp();
      }
      // Start nitro when shifting to second gear
      if(car.GearNum == 1 && !car.NitroOn && car.HasNitroRemaining) {
        car.StartNitro();
      }
    }
  }

  void CheckForThrottle() {
    // Throttle while RPM is below the start target and release at or above it, checked again after
    // a random 0.25 to 0.5 s.
    isThrottling = car.RPM < changeRPMs[0];
    revRefreshTime = FInt.Create(Random.Range(0.25f, 0.5f));
  }

  public CarAI Clone() {
    // Shallow copy: the replay list and changeRPMs array stay shared with the original, and
    // Car.Clone rebinds car.
    return (CarAI)this.MemberwiseClone();
  }
}

[Serializable]
public class CarAIOptions {
  public bool maxRPMStart = false;
  public bool perfectStart = true;
  public CarAIOptions() {}
}
