/*
 * Serializable wrapper that holds an array of ArchiveUrl entries.
 */
using System;

namespace MIVEFEN.PlayFabPhotonPlugin
{
    [Serializable]
    public struct ArchiveUrls
    {
        public ArchiveUrl[] urls;
    }
}
