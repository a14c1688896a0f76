/*
 * Serializable player record tagged with a game string, as GetPlayers delivers.
 */
using System;

namespace MIVEFEN.PlayFabPhotonPlugin
{
    [Serializable]
    public struct PlayerGameData
    {
        public string game;
        public PlayerData playerData;
    }
}
