/// <summary>
/// The kinds of item the shop sells, from currency packs to fuel.
/// </summary>
public enum ShopItemType
{
    Currency,
    SpecialCurrency,
    BossCar,
    StarterPack,
    Fuel
}
