/*
 * Race setup data for a versus race: the opponent replay, the bet and streak reward, plus both
 * avatar sprites, which Cleanup destroys.
 */
using UnityEngine;
using System;


[Serializable]
public class VersusRaceData : RaceData
{
    public VersusReplay replay;
    public int betValue;
    public Reward streakReward;

    public Sprite playerAvatarSprite;
    public Sprite opponentAvatarSprite;

    public override RaceVariant Variant { get { return RaceVariant.Versus; } }

    /// <summary>
    /// Nulling each sprite after Destroy keeps a repeated Cleanup from destroying it twice.
    /// </summary>
    public void Cleanup()
    {
        if (playerAvatarSprite)
        {
            UnityEngine.Object.Destroy(playerAvatarSprite);
            playerAvatarSprite = null;
        }
        if (opponentAvatarSprite)
        {
            UnityEngine.Object.Destroy(opponentAvatarSprite);
            opponentAvatarSprite = null;
        }
    }
}
