/*
 * Holds one frame of recorded car input: the frame number, the time and three buttons. IsSame and
 * SetFrom compare and copy only the buttons, never the frame or time.
 */
using System;

[Serializable]
public class CarInputFrame
{
  public int frame;
  public FInt frameTime;
  public bool throttle;
  public bool shift;
  public bool nitro;

  public CarInputFrame Clone() {
    return (CarInputFrame)MemberwiseClone();
  }

  public bool IsSame(CarInputFrame other) {
    return throttle == other.throttle && shift == other.shift && nitro == other.nitro;
  }

  public void SetFrom(CarInputFrame other) {
    throttle = other.throttle;
    shift = other.shift;
    nitro = other.nitro;
  }
}
