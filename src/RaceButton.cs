// The menu's "race" button: a menu button that can be shown greyed out and then ignores presses.
public class RaceButton : DisableableMenuButton
{
}
