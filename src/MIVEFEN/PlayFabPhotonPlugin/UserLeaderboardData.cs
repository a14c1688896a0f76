/*
 * Holds one leaderboard row: a player id, display name, integer value and position, plus a static
 * helper that copies it field by field.
 */
using System;

namespace MIVEFEN.PlayFabPhotonPlugin
{
	[Serializable]
	public struct UserLeaderboardData
	{
		public string playFabId;
		public string displayName;
		public int value;
		public int position;

		public static UserLeaderboardData Copy(UserLeaderboardData data)
		{
			return new UserLeaderboardData
			{
				playFabId = data.playFabId,
				displayName = data.displayName,
				value = data.value,
				position = data.position
			};
		}
	}
}
