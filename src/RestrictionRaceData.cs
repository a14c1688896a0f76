using System;

// A race open only to cars whose rating is at most maxRating.
[Serializable]
public class RestrictionRaceData : RaceData
{
    public int maxRating;

    public override bool IsCarValid(CarParams carParams)
    {
        return base.IsCarValid(carParams) && carParams.Rating <= maxRating;
    }

    public override RaceVariant Variant
    {
        get { return RaceVariant.Modified; }
    }
}
