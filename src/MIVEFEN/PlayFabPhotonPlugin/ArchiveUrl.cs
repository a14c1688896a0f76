/*
 * Serializable pair of an integer iteration and a url string.
 */
using System;

namespace MIVEFEN.PlayFabPhotonPlugin
{
    [Serializable]
    public struct ArchiveUrl
    {
        public int iteration;
        public string url;
    }
}
