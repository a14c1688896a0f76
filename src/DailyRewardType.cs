/// <summary>
/// Kinds of daily reward: currencies, parts, schematics, chests or a car.
/// </summary>
public enum DailyRewardType
{
    CurrencyCash,
    CurrencyPremium,
    CurrencyVersus,
    Part,
    Schematic,
    Chest,
    Car
}
