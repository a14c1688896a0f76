/*
 * Pairs a recorded car replay with its player's PlayFab and Facebook ids; a group ties replays to
 * a rating range.
 */
using UnityEngine;
using System;

[Serializable]
public class VersusReplay
{
    public SimCarReplay replay;
    public string playfabId;
    public string facebookId;
}

[Serializable]
public class VersusReplayGroup
{
    public IntRange ratingRange;

    public VersusReplay[] replays;
}
