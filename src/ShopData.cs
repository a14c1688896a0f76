/*
 * Holds shop configuration deserialized from XML and looks entries up in its arrays: normal items
 * by id or currency type, boss cars by id or tier, IAPs, starter packs and special-item variants.
 * The special-item lookup by player state first picks a variant group by tier. It then picks a
 * variant by the player's cash and premium amounts.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;
[Serializable]
public class ShopData
{
	[Serializable]
	public class Item
	{
		public string id;
		public CurrencyType type;
		public int order;
		public string titleId;
		public Reward amount;
		public Reward freeAmount;
		public string extra;
	}
	[Serializable]
	public class BossCarShopItem
	{
		public string id;
		public int tier;
		public string carId;
	}
	public const string UnlimitedFuelId = "unlimited_fuel";
	public const string FuelExtensionId = "ext_fuel";
	/// <summary>
	/// In XML this array is the shopItems element, with one item element per entry.
	/// </summary>
	[XmlArrayItem("item")]
	[XmlArray("shopItems")]
	public Item[] items;
	public BossCarShopItem[] bossItems;
	public ShopSpecialItemData[] specialItems = new ShopSpecialItemData[0];
	public IAPData[] iaps = new IAPData[0];
	public StarterPackData[] starterPacks;
	public IAPData GetIAPData(string id)
	{
		return ArrayExtensions.Find(iaps, (IAPData i) => i.id == id);
	}
	public BossCarShopItem GetBossCar(string id)
	{
		return ArrayExtensions.Find(bossItems, (BossCarShopItem b) => b.id == id);
	}
	public BossCarShopItem GetBossCar(int tier)
	{
		return ArrayExtensions.Find(bossItems, (BossCarShopItem b) => b.tier == tier);
	}
	public Item GetNormalItem(string id)
	{
		return ArrayExtensions.Find(items, (Item i) => i.id == id);
	}
	public Item[] GetNormalItemsByType(CurrencyType currencyType)
	{
		List<Item> list = new List<Item>();
		Item[] array = items;
		foreach (Item item in array)
		{
			if (item.type == currencyType)
			{
				list.Add(item);
			}
		}
		// Matches keep the array order; no match gives an empty array.
		return list.ToArray();
	}
	public ShopSpecialItemData.Variant GetSpecialItem(string id)
	{
		ShopSpecialItemData shopSpecialItemData = ArrayExtensions.Find(specialItems, (ShopSpecialItemData g) => g.ContainsId(id));
		// Null when no special group contains the id.
		return (shopSpecialItemData == null) ? null : ArrayExtensions.Find(shopSpecialItemData.variants, (ShopSpecialItemData.Variant v) => v.id == id);
	}
	public ShopSpecialItemData.Variant GetSpecialItem(int playerTier, int playerCash, int playerPremium)
	{
		ShopSpecialItemData shopSpecialItemData = ArrayExtensions.Find(specialItems, (ShopSpecialItemData s) => ArrayExtensions.Contains(s.allowedTiers, playerTier));
		// Null when no group lists the player's tier.
		if (shopSpecialItemData == null)
		{
			return null;
		}
		ShopSpecialItemData.Variant[] array = ArrayExtensions.FindAll(shopSpecialItemData.variants, (ShopSpecialItemData.Variant v) => !v.isDefault && v.IsConditionSatisfied(playerCash, playerPremium));
		// Exactly one satisfied non-default variant is returned; none or several, e.g. two whose
		// conditions both hold, fall back to the group's default variant.
		if (array.Length == 1)
		{
			return array[0];
		}
		return ArrayExtensions.Find(shopSpecialItemData.variants, (ShopSpecialItemData.Variant v) => v.isDefault);
	}
	public StarterPackData GetStarterPack(string id)
	{
		return ArrayExtensions.Find(starterPacks, (StarterPackData sp) => sp.id == id);
	}
}
