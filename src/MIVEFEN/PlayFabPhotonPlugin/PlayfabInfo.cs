/*
 * Account info holding a username; its Type always reports the PlayFab account type.
 */
using UnityEngine;

namespace MIVEFEN.PlayFabPhotonPlugin
{
    public struct PlayfabInfo : AccountInfo
    {
		public string username;

        public AccountType Type
		{
			get
			{
				return AccountType.PlayFab;
			}
		}
    }
}
