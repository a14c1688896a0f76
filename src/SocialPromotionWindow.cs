/// <summary>
/// A Window with no behavior of its own beyond its base class.
/// </summary>
public class SocialPromotionWindow : Window
{
}
