/*
 * A MenuButton subtype with no members of its own, so it behaves exactly as MenuButton.
 */
using UnityEngine;

public class ColoredMenuButton : MenuButton
{
	
}
