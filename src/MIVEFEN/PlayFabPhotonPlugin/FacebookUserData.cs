/*
 * Serializable wrapper around a dictionary from string keys to string values.
 */
using System;
using System.Collections.Generic;

namespace MIVEFEN.PlayFabPhotonPlugin
{
    [Serializable]
    public struct FacebookUserData
    {
        public Dictionary<string, string> data;
    }
}
