/// <summary>
/// The seven upgrade kinds; each UpgradeGroup stores one of them in its type attribute.
/// </summary>
public enum UpgradeType
{
    Engine,
    Turbo,
    Intake,
    Nitro,
    Body,
    Tires,
    Gearbox
}
