using com.soomla.unity;

/// <summary>
/// The app's copy of the coin balance shown in the store; ExampleEventHandler keeps it current.
/// </summary>
public static class ExampleLocalStoreInfo
{
	public static int CurrencyBalance = 0;

	public static void Init()
	{
		CurrencyBalance = StoreInventory.GetItemBalance(GarnebexStoreAssets.COIN_CURRENCY_ITEM_ID);
	}
}
