using Billing;
using Xunit;

public class StoreTests
{
    [Fact]
    public void PurchasesGrantOnlyWhenPaidAndRestoreGrantsWithoutCounting()
    {
        TestGame.Start();
        try
        {
            ShopData shop = GameData.instance.shopData;
            ShopData.Item item = Array.Find(shop.items, i => shop.GetIAPData(i.id) != null
                && shop.GetIAPData(i.id).type == ShopItemType.Currency && (i.amount + i.freeAmount).PremiumCurrency > 0);
            Assert.NotNull(item);
            int pack = (item.amount + item.freeAmount).PremiumCurrency;
            int premium = PlayerData.PremiumCurrency;
            float spent = StoreManager.totalPurchasedCost;

            StoreManager.Instance.PurchaseItem(item.id);
            Assert.Equal(premium, (int)PlayerData.PremiumCurrency);
            Assert.Equal(spent, StoreManager.totalPurchasedCost);

            AppStore.Paid = true;
            StoreManager.Instance.PurchaseItem(item.id);
            Assert.Equal(premium + pack, (int)PlayerData.PremiumCurrency);
            spent += shop.GetIAPData(item.id).referencePrice;
            Assert.Equal(spent, StoreManager.totalPurchasedCost);

            StoreManager.Instance.RestorePurchases();
            Assert.Equal(premium + 2 * pack, (int)PlayerData.PremiumCurrency);
            Assert.Equal(spent, StoreManager.totalPurchasedCost);
        }
        finally
        {
            AppStore.Paid = false;
        }
    }
}
