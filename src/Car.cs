/*
 * Simulates one drag-race car in fixed-point time steps. Each Tick stamps the input, lets an
 * optional CarAI or replay set it, advances a CarEngine, raises gear shift start and end events,
 * and adds distance travelled. How each shift went is kept per gear for the scoring helpers, and
 * input, engine and per-frame car state can be logged. Setup and Reset come before a race, and
 * RevvingStarted then RaceStarted move the state forward. Clone builds a copy with its own engine,
 * input and lists.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;
using System.Collections.Generic;

[System.Serializable]
public class Car
{
  public int index;
  public State state;
  public ShiftType? shiftToDisplay;
  public FInt position;

  public int framesPlayed;

  /// <summary>
  /// One slot per gear for how the shift out of that gear went; null means no shift was recorded
  /// for it. Reset resizes it to the engine's gear count.
  /// </summary>
  ShiftType?[] gearShifts = new ShiftType?[7];
  public enum ShiftType { VeryEarly, Early, Good, Perfect, Late }
  public enum State { Idle, Revving, Started, Finished }

  public bool loggingEnabled = true;
  [SerializeField]
  CarEngine engine = new CarEngine();
  [SerializeField]
  CarInputFrame input = new CarInputFrame();
  bool isAiEnabled;
  [SerializeField]
  CarAI ai;

  public FInt Speed { get { return (engine.curr.speed); } }
  public int DisplaySpeed { get { return (int)Speed; } }
  public int RPM { get { return engine.curr.rpm.ToInt(); } }
  public int MaxRPM { get { return CurrentGear.maxRPM.ToInt();} }
  public int GearNum { get { return engine.curr.gearIndex; } }
  public CarGear CurrentGear { get { return engine.CurrentGear; } }
  public int MaxGear { get { return engine.gears.Length - 1; } }
  public ShiftType CurrentPotentialShiftType { get { return engine.currentPotentialShiftType; } }
  public bool HasWheelspin { get { return engine.curr.wheelspinTime > 0; } }
  public bool HasNitroInstalled { get { return NitroMaxTime > 0; } }
  public bool HasNitroRemaining { get { return engine.curr.nitroRemainingTime > 0; } }
  public bool NitroOn { get { return engine.curr.nitroOn; } }
  public float NitroMaxTime { get { return engine.baseNitroTime.ToFloat(); } }
  public float NitroCurrentTime { get { return engine.curr.nitroRemainingTime.ToFloat(); } }
  public bool IsShifting { get { return engine.curr.shiftTime > 0; } }
  public bool IsRaceStarted { get { return state == State.Started; } }
  public bool IsRevvingUp { get { return input.throttle; } }

  public event Action<int, ShiftType> GearShiftStartEvent;
  public event Action GearShiftEndEvent;

  readonly FInt secondsInHour = (FInt)3600;  // how many seconds in hour
  /// <summary>
  /// 160934 / 100 = 1609.34 metres per mile, kept in fixed point.
  /// </summary>
  readonly FInt miles2Metres = (FInt)160934 / 100; // how many meters in mile

  public bool IsReplaying { get { return ai != null && ai.IsReplaying; } }

  #region Input Stuff
  //used by AI - frames that we've already processed.
  public List<CarInputFrame> inputFrames = new List<CarInputFrame>();
  public bool logInputFrames = true;
  #endregion


  #region Frame Log State
  List<CarEngineFrame> engineFrames = new List<CarEngineFrame>();
  public List<CarFrame> carFrames = new List<CarFrame>();
  bool logEngineFrames;
  int initialCarFramesCount;
  #endregion

  #region Unity Functions
  #endregion

  #region Initialization
  public void Setup(CarEngineParams engineParams) {
    // set up the player car
    engine.Setup(engineParams);
    // The engine reads this car's shared input frame, so ShiftUp, SetThrottle and StartNitro only
    // change what the engine sees on its next Tick.
    engine.car = this;
    engine.input = input;
  }

  public void SetupForAI(CarAIOptions options = null) {
    ai = new CarAI();
    ai.Init(this, options);
    isAiEnabled = true;
  }

  public void SetReplayMode(List<CarInputFrame> inputFrames) {
    if(ai != null) {
      ai.SetReplay(inputFrames);
    }
  }

  public List<CarInputFrame> GetReplayInputs() {
    return ai == null ? null : ai.ReplayFrames;
  }

  public void DisableReplayMode() {
    if(ai != null) {
      ai.ClearReplay();
    }
  }
  public void EnsureCarFrameListCapacity(int elementCount) {
    initialCarFramesCount = elementCount;
    // Capacity only ever grows here. Reset uses the stored count as the starting capacity of each
    // new car frame list.
    if(carFrames.Capacity < elementCount) {
      carFrames.Capacity = elementCount;
    }
  }

  public void Reset() {
    engine.Reset();
    position = FInt.ZeroF;
    // Sized from engine.gears, so the engine must already have its gears, through Setup, before
    // Reset.
    gearShifts = new ShiftType?[engine.gears.Length];
    state = State.Idle;
    framesPlayed = 0;
    //log
    engineFrames = new List<CarEngineFrame>();
    inputFrames = new List<CarInputFrame>();
    carFrames = new List<CarFrame>(initialCarFramesCount);
  }
  #endregion

  #region Race State Setters
  public void RevvingStarted() {
    state = State.Revving;
    if(isAiEnabled) {
      ai.StartedRevving();
    }
  }

  public void RaceStarted(FInt startTime) {
    state = State.Started;
    if(isAiEnabled) {
      ai.RaceStarted();
    }
    engine.RaceStarted(startTime);
  }
  #endregion

  #region Tick
  public void Tick(FInt deltaTime, FInt totalTime) {
    input.frame = framesPlayed;
    input.frameTime = totalTime;

    // For replays, reaction to events is handled within input handling.
    if(isAiEnabled) {
      // The AI gets the RPM the engine reports for this moment before the engine itself advances.
      // The engine is also told whether wheelspin ends within this tick.
      ai.Tick(deltaTime, totalTime, engine.GetCurrentRPM(totalTime, engine.WillWheelspinEndThisTick(deltaTime)));
    }


    if(logInputFrames) {
      // Only changed inputs are appended. A replay applies a frame only on its exact frame number
      // and leaves the input as it is in between.
      if(inputFrames.Count == 0 || !inputFrames[inputFrames.Count-1].IsSame(input)) {
        // Cloned because the same input object is changed on every tick.
        inputFrames.Add(input.Clone());
      }
    }

    engine.Tick(deltaTime, totalTime);
    // log
    if(logEngineFrames) {
      engineFrames.Add(engine.curr.Clone());
    }
    // A different gear index from the previous frame means a shift happened this tick. Its quality
    // is recorded under the gear that was left and shown to listeners.
    if(engine.curr.gearIndex != engine.prev.gearIndex) {
      this.shiftToDisplay = engine.prev.shiftType;
      gearShifts[engine.prev.gearIndex] = engine.prev.shiftType;
      if(GearShiftStartEvent != null) {
        GearShiftStartEvent(engine.prev.gearIndex, engine.prev.shiftType);
      }
    }
    // Fires only on the tick where shift time drops from above zero to zero or below.
    if(engine.curr.shiftTime <= 0 && engine.prev.shiftTime > 0) {
      if(GearShiftEndEvent != null) {
        GearShiftEndEvent();
      }
    }

    // calculate how far we are
    position += (Speed / secondsInHour) * deltaTime * miles2Metres;  // speed is in miles per hour * time in seconds -> travelled in miles
    var carFrame = new CarFrame(Speed, position, totalTime);
    carFrames.Add(carFrame);
    framesPlayed++;
  }

  public float GetPositionAfter(float time) {
    // Float estimate that assumes the current speed holds for the given seconds, using 1609 metres
    // per mile.
    return position.ToFloat() + (Speed.ToFloat() / 3600f * time) * 1609f;
  }

  #endregion

  #region Input


  public bool ShiftUp() {
    // Only sets the shift request in input. If the engine reports it cannot shift up, nothing is
    // set and false is returned.
    if(engine.CanShiftUp) {
      input.shift = true;
      return true;
    }
    return false;
  }

  public void SetThrottle(bool throttle) {
    input.throttle = throttle;
  }

  public void StartNitro() {
    input.nitro = true;
  }

  public void SetCurrentInput(CarInputFrame inputFrame) {
    input.SetFrom(inputFrame);
  }
  #endregion

  #region Car Thinking Helpers
  public bool HadPerfectStart() {
    // Looks only at the shift recorded for gear index 0.
    return gearShifts[0] != null && gearShifts[0] == ShiftType.Perfect;
  }

  public int GetEarlyShiftCount() {
    // Any recorded shift that is neither Perfect nor Late counts as early, so VeryEarly, Early and
    // Good are all included.
    return gearShifts.Count(gs => gs != null && gs != ShiftType.Perfect && gs != ShiftType.Late);
  }

  public int GetPerfectShiftCount() {
    return gearShifts.Count(gs => gs !=null && gs == ShiftType.Perfect);
  }

  public int GetLateShiftCount() {
    return gearShifts.Count(gs => gs != null && gs == ShiftType.Late);
  }

  public bool HadPerfectRun() {
    // Gears with no recorded shift do not spoil the result, so an array with nothing recorded also
    // counts as perfect.
    return gearShifts.TrueForAll(gs => gs == null || gs == ShiftType.Perfect);
  }
  #endregion

  #region Car Manipulation Functions
  public int[] GetPerfectShiftRPMs() {
    var list = new int[engine.gears.Length];
    // Aims 90% of the way from perfectRPM to perfectMaxRPM; 6000 and 7000 give 6900.
    FInt interpolationValue = (FInt)9 / 10;
    for(int i = 0; i < engine.gears.Length; i++) {
      list[i] = MathFInt.Lerp(engine.gears[i].perfectRPM, engine.gears[i].perfectMaxRPM, interpolationValue).ToInt();
    }
    return list;
  }

  public void ForcePerfectStartRPM() {
    var perfectStartRPM = GetPerfectShiftRPMs()[0];
    ForceStartRPM(perfectStartRPM);
  }

  public void ForceMaxStartRPM() {
    FInt maxStartRPM = engine.gears[0].maxRPM;
    ForceStartRPM(maxStartRPM.IntValue);
  }

  void ForceStartRPM(int rpm) {
    engine.ForceRPM(rpm);
  }

  public void ForceSpeed(float speed) {
    engine.curr.speed = FInt.Create(speed);
  }

  public void DebugSetGearToMax() {
    engine.ForceMaxGear();
  }
  #endregion

  #region Events

  string GetTag() {
    return "[Car/" + index + "] ";
  }
  #endregion

  #region Debug
  public void DrawDebugButtons(int startRow, int startColumn) {
    GUIGrid.Box(startRow, startColumn, "Spd:\n" + Speed);
    GUIGrid.Box(startRow, startColumn+2, "RPM:\n" + RPM.ToString("f2"));
  }
  #endregion


  public Car Clone() {
    // MemberwiseClone shares reference fields and copies event subscribers, so the mutable members
    // are replaced one by one below.
    var car = (Car)this.MemberwiseClone();
    car.input = input.Clone();
    if(isAiEnabled) {
      car.ai = ai.Clone();
      car.ai.car = car;
    }
    car.gearShifts = (ShiftType?[])gearShifts.Clone();
    car.inputFrames = new List<CarInputFrame>(inputFrames);
    car.engine = engine.Clone();
    // Rewires the cloned engine to the clone's own input and car, so the clone's engine reads the
    // clone's input.
    car.engine.input = car.input;
    car.engine.car = car;
    car.engineFrames = new List<CarEngineFrame>(car.engineFrames);

    car.carFrames = new List<CarFrame>(car.carFrames);
    return car;
  }
}
