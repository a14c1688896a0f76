/*
 * List button that, when pressed, shows an ad through ADManager and then passes its type and item
 * id to the action given by SetAction. SetTier turns it into a tier filter with a localized label
 * and a tier icon.
 */
using UnityEngine;
using MIVEFEN.Localization;
using System;

public class ButtonListItem : MonoBehaviour {
    const string PrefabPath = "Prefabs/ButtonListItem";
    const string FilterPrefabPath = "Prefabs/FilterButtonListItem";
    public MenuButton button;
    public Type type;
    public string itemId;
    Action<Type, string> onPressAction;
    public TMLocalizedLabel nameDisplay;

    public SpriteRenderer iconRenderer;

    public enum Type {
      FilterTier,
      FilterManufacturer,
      Car,
      Upgrade,
      GarageCar,
      Decal,
      Daily,
    }

    public static ButtonListItem Create()
      => CreationHelper.Spawn<ButtonListItem>(PrefabPath);
    public static ButtonListItem CreateFilter()
      => CreationHelper.Spawn<ButtonListItem>(FilterPrefabPath);

    public void SetRoller(Roller roller) {
      this.button.roller = roller;
    }

    public void SetTier(string tier) {
      this.nameDisplay.Refresh("dealer_tier", tier);
      // The id is the tier prefixed with T; tier "3" gives "T3". The press action receives this id
      // along with FilterTier.
      itemId = "T" + tier;
      iconRenderer.sprite = MenuSprites.GetTierSprite(tier);
      type = Type.FilterTier;
    }

    public void SetAction(Action<Type, string> onPressAction) {
      this.onPressAction = onPressAction;
    }
    void PressedAction() {
      // With no action set, a press does nothing, and no ad is shown either.
      if(onPressAction != null) {
        ADManager.ShowADOnAnyWhere();
        onPressAction(type, itemId);
      }
    }
}
