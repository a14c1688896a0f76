/*
 * Serializable record of per-user strings, keyed by both a Facebook id and a PlayFab id.
 */
using System;

namespace MIVEFEN.PlayFabPhotonPlugin
{
    [Serializable]
    public struct FacebookUserPokerData
    {
        public string soft;
        public string avatarId;
        public string bestTrophie;
        public string facebookID;
        public string playfabID;
    }
}
