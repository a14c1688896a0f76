/*
 * Serializable purchase entry pairing an id and store sku with consumable flag, shop item type and
 * a reference price.
 */
using System;
using UnityEngine;

[Serializable]
public class IAPData {
  public string id;
  public string sku;
  public bool consumable;
  public ShopItemType type;
  public float referencePrice;

  public override string ToString() {
    return string.Format("[IAPData: id={0}, sku={1}, consumable={2}, type={3}, referencePrice={4}]", id, sku, consumable, type, referencePrice);
  }
}
