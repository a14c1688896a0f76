/*
 * Character popup that also shows a boss name sprite, set through SetBossNamePic.
 */
using MIVEFEN.Localization;
using UnityEngine;

public class BossRequirementPopup : CharacterPopup {
    [SerializeField]
    SpriteRenderer bossNamePic;

    public void SetBossNamePic(Sprite bossNameSprite) {
        this.bossNamePic.sprite = bossNameSprite;
    }
}
