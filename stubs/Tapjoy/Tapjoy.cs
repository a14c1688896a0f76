// Stand-in for the Tapjoy offerwall SDK's main class (TapjoyUnity): its events; earned currency is reported through ReportEarnedCurrency.
using System;

namespace TapjoyUnity
{
    public static class Tapjoy
    {
        public static event Action OnConnectSuccess;
        public static event Action OnConnectFailure;
        public static event Action<string, int> OnEarnedCurrency;
        public static event Action<string, int> OnAwardCurrencyResponse;
        public static event Action<string> OnAwardCurrencyResponseFailure;
        public static event Action<string, int> OnSpendCurrencyResponse;
        public static event Action<string> OnSpendCurrencyResponseFailure;
        public static event Action<string, int> OnGetCurrencyBalanceResponse;
        public static event Action<string> OnGetCurrencyBalanceResponseFailure;

        /// <summary>
        /// Shows nothing here, while the real SDK shows a native alert for earned currency.
        /// </summary>
        public static void ShowDefaultEarnedCurrencyAlert() { }

        public static void ReportEarnedCurrency(string currencyName, int amount)
        {
            if (OnEarnedCurrency != null) OnEarnedCurrency(currencyName, amount);
        }
    }
}
