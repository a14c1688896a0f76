/*
 * Bundles the parameters for one Facebook or Twitter share with the Fuel and Silver it rewards.
 */
using System;
using System.Collections.Generic;
[Serializable]
public class Share
{
	public enum ShareType
	{
		Facebook,
		Twitter
	}
	public enum RewardType
	{
		Fuel,
		Silver
	}
	public ShareType shareType;
	public Dictionary<string, object> fbParameters;
	public Dictionary<string, string> twParameters;
	public Dictionary<RewardType, int> reward;
	public Share(string linkName, string caption, string description, int fuelReward, int silverReward)
	{
		// Link and image URLs come from SocialMedia; only name, title and description vary per
		// share.
		fbParameters = new Dictionary<string, object>
		{
			{
				"contentURL",
				SocialMedia.shareLink
			},
			{ "name", linkName },
			{
				"imageURL",
				SocialMedia.pictureUrl
			},
			{ "title", caption },
			{ "description", description }
		};
		// Twitter gets only the link name as its status text.
		twParameters = new Dictionary<string, string> { { "status", linkName } };
		reward = new Dictionary<RewardType, int>
		{
			{
				RewardType.Fuel,
				fuelReward
			},
			{
				RewardType.Silver,
				silverReward
			}
		};
	}
}
