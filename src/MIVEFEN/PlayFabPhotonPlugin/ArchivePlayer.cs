/*
 * Serializable pair of a player id string and an integer value.
 */
using System;

namespace MIVEFEN.PlayFabPhotonPlugin
{
    [Serializable]
    public struct ArchivePlayer
    {
        public string PlayerId;
        public int Value;
    }
}
