/*
 * Serializable pair of lists: user records that have data, and plain ids of users that have none.
 */
using System;
using System.Collections.Generic;

namespace MIVEFEN.PlayFabPhotonPlugin
{
    [Serializable]
    public struct FacebookUserPokerDataList
    {
        public List<FacebookUserPokerData> userList;
        public List<string> userWithoutDataList;
    }
}
