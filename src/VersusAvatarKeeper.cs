/*
 * Caches avatar textures by id and hands them to the fetchers that asked for them. GetAvatar
 * registers a fetcher under an id's entry. It then either delivers a cached texture at once or
 * starts a download coroutine. AvatarTextureReceived stores the first texture that arrives,
 * notifies every fetcher registered for that id, and trims the cache. ReleaseAvatar unregisters a
 * fetcher, and only entries with no fetchers left can be removed once the list grows past
 * maxStoredAvatars.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class VersusAvatarKeeper : MonoBehaviour
{
    /// <summary>
    /// One cache entry: the downloaded texture, which stays null until a download succeeds, and the
    /// fetchers waiting for it.
    /// </summary>
    [Serializable]
    private class VersusAvatar
    {
        public string id;
        public Texture2D texture;
        public List<IVersusAvatarFetcher> fetchers = new List<IVersusAvatarFetcher>();
    }

    /// <summary>
    /// Soft cap: the entries over this count are trimmed only from those with no registered
    /// fetchers, so the list can stay larger.
    /// </summary>
    private int maxStoredAvatars = 20;

    [SerializeField]
    private List<VersusAvatar> avatars = new List<VersusAvatar>();

    public void GetAvatar(string avatarId, IVersusAvatarFetcher fetcher)
    {
        VersusAvatar versusAvatar = avatars.Find((VersusAvatar a) => a.id == avatarId);
        if (versusAvatar == null)
        {
            versusAvatar = new VersusAvatar();
            versusAvatar.id = avatarId;
            avatars.Add(versusAvatar);
        }
        // The Contains check keeps one registration per fetcher, so repeated calls do not cause
        // duplicate callbacks.
        if (!versusAvatar.fetchers.Contains(fetcher))
        {
            versusAvatar.fetchers.Add(fetcher);
        }
        if (versusAvatar.texture)
        {
            fetcher.VersusAvatarReceived(versusAvatar.id, versusAvatar.texture);
        }
        else
        {
            // Every call without a cached texture starts another 100 by 100 download. Duplicates
            // are settled in AvatarTextureReceived, which keeps the first non-null texture and
            // destroys later ones.
            FetchProfileImageForUserId(avatarId, delegate (Texture2D tex)
            {
                AvatarTextureReceived(avatarId, tex);
            }, 100, 100);
        }
    }

    private void AvatarTextureReceived(string id, Texture2D avatarTexture)
    {
        VersusAvatar versusAvatar = avatars.Find((VersusAvatar a) => a.id == id);
        // The entry was removed while the download was in flight, so the texture has no owner and
        // is destroyed.
        if (versusAvatar == null)
        {
            UnityEngine.Object.Destroy(avatarTexture);
            return;
        }
        // A failed download passes null here; the entry stays without a texture, so the next
        // GetAvatar for this id downloads again.
        if (!avatarTexture)
        {
            return;
        }
        if (versusAvatar.texture)
        {
            UnityEngine.Object.Destroy(avatarTexture);
            return;
        }
        avatarTexture.name = "avtex_" + id;
        versusAvatar.texture = avatarTexture;
        foreach (IVersusAvatarFetcher fetcher in versusAvatar.fetchers)
        {
            fetcher.VersusAvatarReceived(id, avatarTexture);
        }
        // Example: with 23 entries and a cap of 20, excess is 3; if only 2 entries have no
        // fetchers, those 2 are removed and 21 remain.
        if (avatars.Count > maxStoredAvatars)
        {
            int excess = avatars.Count - maxStoredAvatars;
            List<VersusAvatar> unusedAvatars = avatars.FindAll((VersusAvatar a) => a.fetchers.Count == 0);
            int removeCount = Mathf.Min(excess, unusedAvatars.Count);
            for (int i = 0; i < removeCount; i++)
            {
                RemoveAvatar(unusedAvatars[i]);
            }
        }
    }

    private void RemoveAvatar(VersusAvatar avatar)
    {
        if (avatar != null)
        {
            // The keeper owns cached textures, so it destroys them when their entry is dropped.
            UnityEngine.Object.Destroy(avatar.texture);
            avatar.texture = null;
            avatars.Remove(avatar);
        }
    }

    /// <summary>
    /// Only unregisters the fetcher; the texture stays cached until trimming finds the entry with
    /// no fetchers.
    /// </summary>
    public void ReleaseAvatar(string id, IVersusAvatarFetcher fetcher)
    {
        VersusAvatar versusAvatar = avatars.Find((VersusAvatar a) => a.id == id);
        if (versusAvatar != null)
        {
            versusAvatar.fetchers.Remove(fetcher);
        }
    }

    private void FetchProfileImageForUserId(string userId, Action<Texture2D> completionHandler, int width, int height)
    {
        var url = "http://graph.facebook.com/" + userId + "/picture?width=" + width + "&height=" + height;
        StartCoroutine(FetchImageAtUrl(url, completionHandler));
    }

    /// <summary>
    /// The handler gets null when the request reports an error, otherwise the downloaded texture;
    /// the using block disposes the request after the handler returns.
    /// </summary>
    private IEnumerator FetchImageAtUrl(string url, Action<Texture2D> completionHandler)
    {
        using (var www = new WWW(url))
        {
            yield return www;

            if (!string.IsNullOrEmpty(www.error))
            {
                if (completionHandler != null)
                {
                    completionHandler(null);
                }
            }
            else if (completionHandler != null)
            {
                completionHandler(www.texture);
            }
        }
    }

    private string GetTag()
    {
        return "[VersusAvatarStore] ";
    }
}
