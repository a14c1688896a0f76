/*
 * Serializable outcome made of a result type and a data string.
 */
using System;

namespace MIVEFEN.PlayFabPhotonPlugin
{
    [Serializable]
    public struct PhpResult
    {
        public PhpResultType resultType;
        public string data;
    }
}
