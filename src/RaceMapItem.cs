/*
 * A map marker for one race group. Setup fills in the name, picture, position, clickability and
 * tier from the group, after which the marker bobs up and down while the component is enabled. A
 * multiplayer badge is shown when multiplayer is usable, and its loading spinners are hidden once
 * enough leaderboards have loaded. Grayed-out and unclickable states are sent as shader float
 * values to the picture and to any child mesh.
 */
using DG.Tweening;
using System;
using MIVEFEN.Localization;
using UnityEngine;
using DU = DebugUtilities;

public class RaceMapItem : MapItem
{
    private const string PrefabPath = "Prefabs/MapItems/RaceMapItem";

    public SpriteRenderer pic;

    public Vector3 initialPosition;

    private float startTime;

    public bool manualGrayOut;

    public GameObject multiplayer;

    private int tier;

    public static RaceMapItem Create()
    {
        return CreationHelper.Spawn<RaceMapItem>(PrefabPath);
    }

    public static RaceMapItem Create(Type type)
    {
        RaceMapItem item = CreationHelper.Spawn<RaceMapItem>(PrefabPath);
        item.type = type;
        return item;
    }

    /// <summary>
    /// If the map name key has no localized text, the current race's NameId is shown instead of the
    /// key.
    /// </summary>
    public virtual void Setup<T>(RaceGroup<T> raceGroup) where T : RaceData, new()
    {
        string name = raceGroup.MapNameId;
        string desiredName = string.IsNullOrEmpty(LocalizationManager.GetText(raceGroup.MapNameId)) ?  raceGroup.GetCurrentRace().NameId: name;
        nameDisplay.Refresh(desiredName);
        if (!string.IsNullOrEmpty(raceGroup.MapPicId))
        {
            // Every descendant of pic except pic itself is removed, so calling Setup again does
            // not stack pictures. SetActive(false) hides them at once, because Destroy only takes
            // effect at the end of the frame.
            foreach (Transform t in pic.gameObject.transform.GetComponentsInChildren<Transform>(true))
            {
                if(t != pic.transform)
                {
                    t.gameObject.SetActive(false);
                    Destroy(t.gameObject);
                }
            }

            var contentGo = Instantiate(MenuSprites.Instance.GetMapGameObject(raceGroup.MapPicId));
            contentGo.transform.parent = pic.transform;
            // The new content sits 23 units below the pic origin; the "rivalrace_5" picture is
            // also enlarged 1.6 times.
            contentGo.transform.localPosition = new Vector3(0.0f, -23.0f, 0.0f);
            
            if(raceGroup.mapPicId.Equals("rivalrace_5")){
                contentGo.transform.localScale = Vector3.one * 1.6f;
            }

        }
        else
        {
            pic.sprite = null;
        }
        initialPosition = raceGroup.mapPosition;
        transform.SetLocalPositionXY(initialPosition);

        if (raceGroup.Variant == RaceVariant.Daily)
        {
            // Daily markers keep whatever grayscale they have, because manualGrayOut stops
            // SetClickable from changing it.
            manualGrayOut = true;
        }

        SetClickable(raceGroup.CanRace());

        // Switches off Update, so the marker stays still until ToggleAnim(true) is called.
        enabled = false;

        tier = raceGroup.Tier;
    }

    /// <summary>
    /// Spinners are hidden once loadedLeaderboards reaches the marker's tier, so tier 3 needs at
    /// least 3; nothing here turns them back on. A tier of 0 or less, as before Setup, does
    /// nothing.
    /// </summary>
    public void CheckMultiplayerLoadStatus(int tier)
    {
        if (tier <= 0) return;

        if (MultiplayerController.CanUseMultiplayer() && multiplayer != null && MultiplayerController.loadedLeaderboards >= tier)
        {
            LoadingSpinner[] animElements = multiplayer.GetComponentsInChildren<LoadingSpinner>(true);
            for (int i = 0; i < animElements.Length; i++)
            {
                animElements[i].gameObject.SetActive(false);
            }
        }

    }

    /// <summary>
    /// A grayscale factor of 1 when the marker is not clickable and 0 when it is, unless
    /// manualGrayOut is set.
    /// </summary>
    public override void SetClickable(bool clickable)
    {
        base.SetClickable(clickable);
        if (!manualGrayOut)
        {
            pic.material.SetFloat("_GrayscaleFactor", clickable ? 0.0f : 1);

            if (pic.GetComponentInChildren<MeshRenderer>() != null)
            {
                pic.GetComponentInChildren<MeshRenderer>().material.SetFloat("_Grayscale", clickable ? 0.0f : 1);
            }
        }
    }

    /// <summary>
    /// Unlike SetClickable, this applies even when manualGrayOut is set.
    /// </summary>
    public override void SetGrayedOut(bool grayedOut)
    {
        base.SetGrayedOut(grayedOut);

        pic.material.SetFloat("_GrayscaleFactor", grayedOut ? 1 : 0);

        if (pic.GetComponentInChildren<MeshRenderer>() != null)
        {
            pic.GetComponentInChildren<MeshRenderer>().material.SetFloat("_Grayscale", grayedOut ? 1 : 0);
        }
    }
    /// <summary>
    /// startTime is reset only when the animation goes from off to on, so repeated calls do not
    /// restart the bob. Turning it off puts the marker back at its initial position.
    /// </summary>
    public void ToggleAnim(bool active)
    {
        if (active)
        {
            if (!enabled)
            {
                startTime = Time.time;
            }
            enabled = true;
        }
        else
        {
            enabled = false;
            transform.SetLocalPositionXY(initialPosition);
        }
    }

    public void SetMultiplayer()
    {
        if (MultiplayerController.CanUseMultiplayer() && multiplayer != null)
        {
            multiplayer.SetActive(true);
        }
        else if (multiplayer != null)
        {
            multiplayer.SetActive(false);
        }
        CheckMultiplayerLoadStatus(tier);
    }

    private void OnEnable()
    {
        CheckMultiplayerLoadStatus(tier);
    }

    private void Update()
    {
        // Bobs ±10 units around the initial y at 3 radians per second, which is one cycle about
        // every 2.09 seconds; x is left as it is.
        transform.SetLocalPositionY(Mathf.Sin((Time.time - startTime) * 3f) * 10f + initialPosition.y);
    }
}
