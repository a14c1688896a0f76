/*
 * Serializable wrapper that holds an array of ArchivePlayer entries.
 */
using System;

namespace MIVEFEN.PlayFabPhotonPlugin
{
    [Serializable]
    public struct ArchivePlayers
    {
        public ArchivePlayer[] players;
    }
}
