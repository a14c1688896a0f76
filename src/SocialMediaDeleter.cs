/*
 * Keeps the ids of used gift requests. DeleteFuel and DeletePowerBoost remove the first fuel or
 * power boost request id from SocialMedia's live list and, when asked, add it to a '|'-joined list
 * saved in PlayerPrefs. Init loads that list, and CheckRequestsToDelete filters the saved ids out
 * of newly received lists so used requests do not return.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class SocialMediaDeleter
{
    private const string RequestsToDeleteKey = "REQUESTS_TO_DELETE";

    private static List<string> requestsToDelete = new List<string>();

    public static void Init()
    {
        requestsToDelete = new List<string>(PlayerPrefs.GetString(RequestsToDeleteKey, string.Empty).Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries));
    }

    // Used gift requests stay out of the received lists; removing them from Facebook is not available here.
    public static void CheckRequestsToDelete()
    {
        SocialMedia.instance.fuelRequestIds.RemoveAll(requestsToDelete.Contains);
        SocialMedia.instance.powerBoostsRequestIds.RemoveAll(requestsToDelete.Contains);
    }

    public static void DeleteFuel(bool delFromServ)
    {
        Delete(SocialMedia.instance.fuelRequestIds, delFromServ);
    }

    public static void DeletePowerBoost(bool delFromServ)
    {
        Delete(SocialMedia.instance.powerBoostsRequestIds, delFromServ);
    }

    private static void Delete(List<string> requestIds, bool delFromServ)
    {
        // An empty list is left alone; an id already saved is not added twice.
        if (requestIds.Count == 0)
            return;

        string id = requestIds[0];
        requestIds.RemoveAt(0);
        if (delFromServ && !requestsToDelete.Contains(id))
        {
            requestsToDelete.Add(id);
            PlayerPrefs.SetString(RequestsToDeleteKey, string.Join("|", requestsToDelete.ToArray()));
            PlayerPrefs.Save();
        }
    }
}
