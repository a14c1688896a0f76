/*
 * A value bundle of three currency amounts plus XP that Unity can serialise and that is written as
 * XML attributes. Helpers read an amount by currency type, list the currencies with positive
 * amounts in the fixed order Cash, Premium, Versus, add two rewards field by field, and build
 * single-currency rewards.
 */
using System;
using System.Xml.Serialization;
using System.ComponentModel;

[Serializable]
public struct Reward {
	[UnityEngine.SerializeField]
	int cash;
	[UnityEngine.SerializeField]
	int premiumCurrency;
	[UnityEngine.SerializeField]
	int versusCurrency;
	[UnityEngine.SerializeField]
	int xp;

	public Reward( int cash, int premiumCurrency, int versusCurrency, int xp ) {
		this.cash = cash;
		this.premiumCurrency = premiumCurrency;
		this.versusCurrency = versusCurrency;
		this.xp = xp;
	}

	/// <summary>
	/// With DefaultValue(0), XmlSerializer leaves out attributes whose value is zero.
	/// </summary>
	[DefaultValue(0), XmlAttribute("cash")]
	public int Cash { get { return cash; } set { cash = value; } }
	[DefaultValue(0), XmlAttribute("premium")]
	public int PremiumCurrency { get { return premiumCurrency; } set { premiumCurrency = value; } }
	[DefaultValue(0), XmlAttribute("versus")]
	public int VersusCurrency { get { return versusCurrency; } set { versusCurrency = value; } }
	[DefaultValue(0), XmlAttribute("xp")]
	public int Xp { get { return xp; } set { xp = value; } }

	public int GetCurrency( CurrencyType currency ) {
		switch ( currency ) {
			case CurrencyType.Cash:		return Cash;
			case CurrencyType.Premium:	return PremiumCurrency;
			case CurrencyType.Versus:	return VersusCurrency;
		}
		// XP has no CurrencyType, and any type not listed returns 0.
		return 0;
	}

	public CurrencyType[] GetCurrencyTypes() {
		// The array is sized by GetCurrencyTypeCount, so both methods must test the same
		// conditions. Cash 0, premium 5 and versus 3 give [Premium, Versus]; zero and negative
		// amounts are skipped.
		CurrencyType[] types = new CurrencyType[ GetCurrencyTypeCount() ];
		int current = 0;
		if ( cash > 0 ) {
			types[ current ] = CurrencyType.Cash;
			current++;
		}
		if ( premiumCurrency > 0 ) {
			types[ current ] = CurrencyType.Premium;
			current++;
		}
		if ( versusCurrency > 0 ) {
			types[ current ] = CurrencyType.Versus;
			current++;
		}
		return types;
	}

	public int GetCurrencyTypeCount() {
		int count = 0;
		if ( cash > 0 )			count++;
		if ( premiumCurrency > 0 )	count++;
		if ( versusCurrency > 0 )	count++;
		return count;
	}

	public CurrencyType GetDistinctCurrencyType() {
		if ( cash > 0 ) return CurrencyType.Cash;
		if ( premiumCurrency > 0 ) return CurrencyType.Premium;
		if ( versusCurrency > 0 ) return CurrencyType.Versus;
		// A reward with nothing positive falls back to Cash.
		return CurrencyType.Cash;
	}

	#region Operators

	/// <summary>
	/// XP is summed along with all three currencies; amounts are not clamped.
	/// </summary>
	public static Reward operator + (Reward reward1, Reward reward2) {
		return new Reward(
			reward1.Cash + reward2.Cash,
			reward1.PremiumCurrency + reward2.PremiumCurrency,
			reward1.VersusCurrency + reward2.VersusCurrency,
			reward1.Xp + reward2.Xp
		);
	}

	#endregion

	#region Static helpers

	public static Reward WithCash( int amount ) {
		return new Reward( amount, 0, 0, 0 );
	}
	public static Reward WithPremium( int amount ) {
		return new Reward( 0, amount, 0, 0 );
	}
	public static Reward WithCurrency( CurrencyType type, int amount ) {
		switch ( type ) {
			case CurrencyType.Cash:		return new Reward( amount, 0, 0, 0 );
			case CurrencyType.Premium:	return new Reward( 0, amount, 0, 0 );
			case CurrencyType.Versus:	return new Reward( 0, 0, amount, 0 );
		}
		// Any other type yields an all-zero reward.
		return new Reward();
	}

	#endregion

	public override string ToString() {
		return string.Format("[Reward: C={0}, P={1}, V={2}, X={3}]", Cash, PremiumCurrency, VersusCurrency, Xp );
	}
}
