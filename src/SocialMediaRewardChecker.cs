/*
 * Added to an owner object by Init, which also sets the static instance. StartCheck copies the
 * last saved fuel and power boost counts and the donor and requester id lists from PlayerPrefs
 * into SocialMedia, with the counts taken from the list sizes; missing keys give 0 and empty
 * lists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SocialMediaRewardChecker : MonoBehaviour
{
    public static SocialMediaRewardChecker instance;

    public static void Init(GameObject owner)
    {
        instance = owner.AddComponent<SocialMediaRewardChecker>();
    }

    public void StartCheck()
    {
        SocialMedia socialMedia = SocialMedia.instance;
        socialMedia.prevFuelCnt = PlayerPrefs.GetInt("FUEL_CNT", 0);
        socialMedia.prevPowerBoostCnt = PlayerPrefs.GetInt("PB_CNT", 0);
        socialMedia.fbDonorsIds = SavedIds("Donors");
        socialMedia.fbRequesterIds = SavedIds("Requesters");
        socialMedia.donorsCnt = socialMedia.fbDonorsIds.Count;
        socialMedia.requestersCnt = socialMedia.fbRequesterIds.Count;
    }

    private static List<string> SavedIds(string key)
    {
        return new List<string>(PlayerPrefs.GetString(key, string.Empty).Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries));
    }
}
