/*
 * Shows the tier's localized name from a key such as tier_3_label and highlights indicator tier-1
 * at 1.5 times the scale captured in Init with full alpha, dimming the rest to 0.6. Init must run
 * before SetTier.
 */
using UnityEngine;

using MIVEFEN;
using MIVEFEN.Localization;

public class MapTierDisplay : MonoBehaviour
{
    public TMLocalizedLabel label;
    public Transform[] tierIndicators;
    
    private Vector3 initialIndicatorScale;

    public void Init()
    {
        initialIndicatorScale = tierIndicators[0].localScale;
    }

    public void SetTier(int tier)
    {      
        label.Refresh(GetTierStringId(tier));

        for (int i = 0; i < tierIndicators.Length; i++)
        {
           tierIndicators[i].localScale = i == tier - 1 ? initialIndicatorScale * 1.5f : initialIndicatorScale;
           (tierIndicators[i].GetComponent<SpriteRenderer>()).SetSpriteAlpha(i == tier-1 ? 1f : 0.6f);
        }
    }

    public string GetTierStringId(int tier)
    {
        return "tier_" + tier + "_label";
    }
}
