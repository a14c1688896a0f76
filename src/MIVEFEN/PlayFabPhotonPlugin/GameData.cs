/*
 * Serializable pair of a game string and an integer power.
 */
using System;

namespace MIVEFEN.PlayFabPhotonPlugin
{
    [Serializable]
    public struct GameData
    {
        public string game;
        public int power;
    }
}
