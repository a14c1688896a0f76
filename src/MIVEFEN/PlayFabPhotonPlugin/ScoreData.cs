/*
 * Serializable pair of integer score and tier values.
 */
using System;

namespace MIVEFEN.PlayFabPhotonPlugin
{
    [Serializable]
    public struct ScoreData
    {
        public int score;
        public int tier;
    }
}
