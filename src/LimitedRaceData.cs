using System;

// A race open only to one car model.
[Serializable]
public class LimitedRaceData : RaceData
{
    public string requiredCarId;

    public override bool IsCarValid(CarParams carParams)
    {
        return carParams.id == requiredCarId;
    }

    public override RaceVariant Variant
    {
        get { return RaceVariant.Limited; }
    }
}
