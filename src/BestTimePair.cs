/*
 * Keeps the best quarter- and half-mile times and saves them as "quarter,half". TrySetBest accepts
 * a time only when it is positive and beats the stored one.
 */
using System;

// Best times in ms for the quarter and the half mile; 0 means no time yet.
[Serializable]
public class BestTimePair
{
    private const char SaveSeparator = ',';

    public int quarter;
    public int half;

    public BestTimePair()
    {
    }

    public BestTimePair(string saveString)
    {
        string[] parts = saveString.Split(SaveSeparator);
        // A string without a comma fills only quarter, and a part that does not parse leaves 0.
        int.TryParse(parts[0], out quarter);
        if (parts.Length > 1)
        {
            int.TryParse(parts[1], out half);
        }
    }

    public int Get(RaceDistance distance)
    {
        return distance == RaceDistance.Quarter ? quarter : half;
    }

    public bool TrySetBest(RaceDistance distance, int time)
    {
        int best = Get(distance);
        // Example: with best 12000, a time of 11950 replaces it but 12000 is rejected, since ties
        // do not count; with best 0, any positive time is taken.
        if (time <= 0 || (best > 0 && time >= best))
        {
            return false;
        }
        if (distance == RaceDistance.Quarter)
        {
            quarter = time;
        }
        else
        {
            half = time;
        }
        return true;
    }

    public string ToSaveString()
    {
        return quarter.ToString() + SaveSeparator + half;
    }
}
