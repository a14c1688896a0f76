/*
 * Per-tier amounts for an ideal start, an ideal shift, a win and a loss.
 */
using System;
using UnityEngine;


[Serializable]
public class VersusRaceRewardData
{
    public int tier;
    public int versusForIdealStart;
    public int versusForIdealShift;
    public int versusForWin;
    public int versusForLoss;
}
