// Stand-in for the app store's in-app billing service (Billing): answers every purchase unpaid unless a test sets Paid.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Billing
{
    public static class AppStore
    {
        static bool paid;
        static readonly List<string> products = new List<string>();
        static readonly List<string> consumables = new List<string>();
        static readonly List<string> purchased = new List<string>();

        public static event Action<string, string> PurchaseSucceeded;
        public static event Action<string, string> PurchaseFailed;
        public static event Action<string[]> PurchasesRestored;

        // Only tests set Paid; each switch starts a fresh purchase history.
        public static bool Paid
        {
            get { return paid; }
            set { paid = value; purchased.Clear(); }
        }

        static AppStore()
        {
            EngineHost.Resetting += () => { PurchaseSucceeded = null; PurchaseFailed = null; PurchasesRestored = null; products.Clear(); };
        }

        public static void Initialize(string[] productIds, string[] consumableIds)
        {
            products.Clear();
            products.AddRange(productIds);
            consumables.Clear();
            consumables.AddRange(consumableIds);
        }

        public static void Purchase(string productId)
        {
            if (!products.Contains(productId))
            {
                PurchaseFailed?.Invoke(productId, "unknown product");
            }
            else if (!paid)
            {
                PurchaseFailed?.Invoke(productId, "payment declined");
            }
            else
            {
                // A consumable is used up once delivered, so only the others are restored.
                if (!consumables.Contains(productId)) purchased.Add(productId);
                PurchaseSucceeded?.Invoke(productId, Guid.NewGuid().ToString("N"));
            }
        }

        public static void RestorePurchases()
        {
            PurchasesRestored?.Invoke(purchased.ToArray());
        }
    }
}
