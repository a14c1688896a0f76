/*
 * Serializable snapshot of a car's speed, position and elapsed time at one moment.
 */
using System;
using Extensions.Printables;

[Serializable]
public struct CarFrame
{
    public FInt speed;
    public FInt position;
    public FInt totalTime;

    public CarFrame(FInt speed, FInt position, FInt totalTime)
    {
		this.speed = speed;
        this.position = position;
        this.totalTime = totalTime;
    }
}
