/*
 * Serializable pair of a player's PlayFab ID and Facebook info.
 */
using System;
using PlayFab.ClientModels;

namespace MIVEFEN.PlayFabPhotonPlugin
{
    [Serializable]
    public struct PlayerData
    {
        public string playfabId;
        public UserFacebookInfo facebookInfo;
    }
}
