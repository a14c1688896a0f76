/*
 * Serializable holder for three currency amounts: cash, premium and versus.
 */
using System;
using UnityEngine;

[Serializable]
public class StartingCurrencyData {
	public int cashAmount;
	public int premiumAmount;
	public int versusAmount;
}
