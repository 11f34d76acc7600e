using UnityEngine;
using com.soomla.unity;

/// <summary>
/// The app's listener for the store library's events. A purchased good's item id finds its book in
/// BooksBuffer (filled by StoreLoader.BuyBook just before buying); that book becomes owned and is saved.
/// </summary>
public class ExampleEventHandler
{
	public ExampleEventHandler()
	{
		Events.OnItemPurchased += onItemPurchased;
		Events.OnCurrencyBalanceChanged += onCurrencyBalanceChanged;
	}

	public void onItemPurchased(PurchasableVirtualItem pvi)
	{
		Book b;
		if (!BooksBuffer.books.TryGetValue(pvi.ItemId, out b))
			return;
		if (!OwnedBooks.ownedbooks.Exists(o => o.id == b.id))
			OwnedBooks.ownedbooks.Add(b);
		HelperClass.SerializeOwnedBooks(SystemInfo.deviceUniqueIdentifier);
	}

	public void onCurrencyBalanceChanged(VirtualCurrency virtualCurrency, int balance, int amountAdded)
	{
		ExampleLocalStoreInfo.CurrencyBalance = balance;
	}
}
