/// <summary>
/// Currencies; Soft is another name for Cash and shares its value.
/// </summary>
public enum CurrencyType
{
    Cash,
    Soft = Cash,
    Premium,
    Versus,
    Bet,
    Energy
}
