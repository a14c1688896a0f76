/*
 * Forwards a touch-down to the method named methodToCall on control, through Unity's Invoke with
 * zero delay.
 */
using UnityEngine;

namespace MIVEFEN
{
	public class Button : Touchable
	{
		public MonoBehaviour control;
		public string methodToCall;
		public override void OnTouchDown()
		{
			control.Invoke(methodToCall,0);
		}
	}
}
