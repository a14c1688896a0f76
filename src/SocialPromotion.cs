/*
 * Each Awake takes over the static instance, and OnDestroy clears it only if it still points here.
 * The send-to-friend indicator's state is mirrored in a static field so it outlives this object.
 * Key icons show one per id stored under KC_IDS, and the newest one gets a punch animation; with
 * more keys than icons all icons show and none is punched. A missing FREE_CAR_CLAIMED reads as not
 * claimed.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class SocialPromotion : MonoBehaviour
{
    public static SocialPromotion instance;
    public static bool sendToFriendIndicatorState;

    public SocialPromotionWindow socialPromotionWindow;
    public GameObject sendToFriendIndicator;
    public GameObject[] keyIcons;

    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        if (instance == this)
            instance = null;
    }

    public static bool IsFreeCarClaimed()
    {
        return PlayerPrefs.GetInt("FREE_CAR_CLAIMED", 0) == 1;
    }

    public void SetSendToFriendIndicatorState(bool state)
    {
        sendToFriendIndicatorState = state;
        sendToFriendIndicator.SetActive(state);
    }

    public void UnlockKeyAnimated()
    {
        int keyCount = PlayerPrefs.GetString("KC_IDS", string.Empty).Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries).Length;
        for (int i = 0; i < keyIcons.Length; i++)
            keyIcons[i].SetActive(i < keyCount);
        if (keyCount > 0 && keyCount <= keyIcons.Length)
            keyIcons[keyCount - 1].transform.DOPunchScale(Vector3.one * 0.3f, 0.5f, 5, 1f);
    }
}
