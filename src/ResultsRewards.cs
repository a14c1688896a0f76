/*
 * Fills the race results panel. Five category rows take the race currency; the decal-bonus row
 * appears only for cash races and the bet row appears otherwise. Up to three total rows show one
 * currency each. SetRewards writes the values at once. SetAnimated starts each row's own animation
 * with staggered delays, then plays the roll sound and reveals the total label on timers.
 * ForceFinish cancels those timers and shows the label at once. Total rows are hidden here when
 * not needed, but this class never reactivates them.
 */
using UnityEngine;
public class ResultsRewards : MonoBehaviour {
	[SerializeField] ResultsReward raceFinishReward;
	[SerializeField] ResultsReward idealShiftsReward;
	[SerializeField] ResultsReward idealStartReward;
	[SerializeField] ResultsReward bonusDecalsReward;
	[SerializeField] ResultsReward betReward;
	[SerializeField] ResultsReward totalCashReward;
	[SerializeField] ResultsReward totalPremiumReward;
	[SerializeField] ResultsReward totalVersusReward;

	[SerializeField] GameObject totalLabel;

	Vector3 initialDividerPos;
	Reward total;

	/// <summary>
	/// Every category row gets the same currency before its value is set, so its sprite and text
	/// colour match the race currency.
	/// </summary>
	public void SetRewards( CurrencyType currencyType, int raceFinishAmount, int idealShiftsAmount, int idealStartAmount, int bonusDecalAmount, int betAmount, Reward totalReward ) {
		raceFinishReward.SetCurrency( currencyType );
		idealShiftsReward.SetCurrency( currencyType );
		idealStartReward.SetCurrency( currencyType );
		bonusDecalsReward.SetCurrency( currencyType );
		betReward.SetCurrency( currencyType );

		raceFinishReward.Set( raceFinishAmount );
		idealShiftsReward.Set( idealShiftsAmount );
		idealStartReward.Set( idealStartAmount );
		// Only one of the decal-bonus and bet rows is active at a time: cash races show decals,
		// every other currency shows the bet.
		if ( currencyType == CurrencyType.Cash ) {
			bonusDecalsReward.SetActive( true );
			bonusDecalsReward.Set( bonusDecalAmount );
			betReward.SetActive( false );
		} else {
			betReward.SetActive( true );
			betReward.Set( betAmount );
			bonusDecalsReward.SetActive( false );
		}

		// The cash total shows when there is cash, or when no other currency was earned, so a
		// reward that is all zeros still shows "0". If Cash is 0 and Premium is 5, the cash row is
		// hidden.
		if ( totalReward.Cash > 0 || ( totalReward.PremiumCurrency == 0 && totalReward.VersusCurrency == 0 ) ) {
			totalCashReward.Set( totalReward.Cash );
		} else {
			totalCashReward.SetActive( false );
		}

		// Premium and versus totals appear only for positive amounts; zero or negative amounts
		// hide their rows.
		if ( totalReward.PremiumCurrency > 0 ) {
			totalPremiumReward.Set( totalReward.PremiumCurrency );
		} else {
			totalPremiumReward.SetActive( false );
		}

		if ( totalReward.VersusCurrency > 0 ) {
			totalVersusReward.Set( totalReward.VersusCurrency );
		} else {
			totalVersusReward.SetActive( false );
		}
	}
	public void SetAnimated( CurrencyType currencyType, int raceFinishAmount, int idealShiftsAmount, int idealStartAmount, int bonusDecalAmount, int betAmount, Reward totalReward, float delay ) {
		raceFinishReward.SetCurrency( currencyType );
		idealShiftsReward.SetCurrency( currencyType );
		idealStartReward.SetCurrency( currencyType );
		bonusDecalsReward.SetCurrency( currencyType );
		betReward.SetCurrency( currencyType );

		raceFinishReward.SetAnimated( raceFinishAmount, delay );
		// Each row starts 0.1 s after the one before it, so the rows arrive top to bottom before
		// the totals start at +0.7 s.
		idealShiftsReward.SetAnimated( idealShiftsAmount, delay + 0.1f );
		idealStartReward.SetAnimated( idealStartAmount, delay + 0.2f );
		if ( currencyType == CurrencyType.Cash ) {
			bonusDecalsReward.SetActive( true );
			bonusDecalsReward.SetAnimated( bonusDecalAmount, delay + 0.3f );
			betReward.SetActive( false );
		} else {
			betReward.SetActive( true );
			betReward.SetAnimated( betAmount, delay + 0.3f );
			bonusDecalsReward.SetActive( false );
		}

		if ( totalReward.Cash > 0 || ( totalReward.PremiumCurrency == 0 && totalReward.VersusCurrency == 0 ) ) {
			// The cash and versus totals share the +0.7 s start and the premium total follows at
			// +0.8 s. When cash and premium are both shown, they arrive one after the other.
			totalCashReward.SetAnimated( totalReward.Cash, delay + 0.7f );
		} else {
			totalCashReward.SetActive( false );
		}

		if ( totalReward.PremiumCurrency > 0 ) {
			totalPremiumReward.SetAnimated( totalReward.PremiumCurrency, delay + 0.8f );
		} else {
			totalPremiumReward.SetActive( false );
		}

		if ( totalReward.VersusCurrency > 0 ) {
			totalVersusReward.SetAnimated( totalReward.VersusCurrency, delay + 0.7f );
		} else {
			totalVersusReward.SetActive( false );
		}

		// The label stays hidden until the delay + 1 s timer or ForceFinish shows it.
		totalLabel.SetActive( false );
		// The roll sound starts at the same moment as the first total rows.
		this.Invoke( PlaySound, delay + .7f );
		this.Invoke( ShowTotalLabel, delay + 1f );
	}
	void PlaySound() {
		MenuAudio.instance.PlayResultsRoll();
	}

	public void ForceFinish() {
		// Removes the pending sound and label calls on this component and shows the label right
		// away. The row tweens keep running.
		CancelInvoke();
		ShowTotalLabel();
	}

	void ShowTotalLabel() {
		totalLabel.SetActive( true );
	}

	public void SetActive( bool active ) {
		// Activate/Deactivate all Rewards GOs
		gameObject.SetActive( active );
	}
}
