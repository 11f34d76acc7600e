// Stand-in for the Soomla store library (com.soomla.unity): the store's items, the coin balances
// kept in a file under Application.persistentDataPath, purchases and their events.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

namespace com.soomla.unity
{
	public interface IStoreAssets
	{
		int GetVersion();
		VirtualCurrency[] GetCurrencies();
		VirtualGood[] GetGoods();
		VirtualCurrencyPack[] GetCurrencyPacks();
		VirtualCategory[] GetCategories();
		NonConsumableItem[] GetNonConsumableItems();
	}

	public abstract class VirtualItem
	{
		public string Name, Description, ItemId;
		protected VirtualItem(string name, string description, string itemId) { Name = name; Description = description; ItemId = itemId; }
	}

	public class VirtualCurrency : VirtualItem
	{
		public VirtualCurrency(string name, string description, string itemId) : base(name, description, itemId) { }
	}

	public abstract class PurchaseType { }

	public class PurchaseWithVirtualItem : PurchaseType
	{
		public string ItemId;
		public int Amount;
		public PurchaseWithVirtualItem(string itemId, int amount) { ItemId = itemId; Amount = amount; }
	}

	public class MarketItem
	{
		public enum Consumable { NONCONSUMABLE, CONSUMABLE, SUBSCRIPTION }
		public string ProductId;
		public Consumable consumable;
		public double Price;
		public MarketItem(string productId, Consumable consumable, double price) { ProductId = productId; this.consumable = consumable; Price = price; }
	}

	public class PurchaseWithMarket : PurchaseType
	{
		public MarketItem MarketItem;
		public PurchaseWithMarket(string productId, double price) : this(new MarketItem(productId, MarketItem.Consumable.CONSUMABLE, price)) { }
		public PurchaseWithMarket(MarketItem marketItem) { MarketItem = marketItem; }
	}

	public abstract class PurchasableVirtualItem : VirtualItem
	{
		public PurchaseType PurchaseType;
		protected PurchasableVirtualItem(string name, string description, string itemId, PurchaseType purchaseType) : base(name, description, itemId) { PurchaseType = purchaseType; }
	}

	public abstract class VirtualGood : PurchasableVirtualItem
	{
		protected VirtualGood(string name, string description, string itemId, PurchaseType purchaseType) : base(name, description, itemId, purchaseType) { }
	}

	public class SingleUseVG : VirtualGood
	{
		public SingleUseVG(string name, string description, string itemId, PurchaseType purchaseType) : base(name, description, itemId, purchaseType) { }
	}

	public class NonConsumableItem : PurchasableVirtualItem
	{
		public NonConsumableItem(string name, string description, string itemId, PurchaseWithMarket purchaseType) : base(name, description, itemId, purchaseType) { }
	}

	public class VirtualCurrencyPack : PurchasableVirtualItem
	{
		public int CurrencyAmount;
		public string CurrencyItemId;
		public VirtualCurrencyPack(string name, string description, string itemId, int currencyAmount, string currencyItemId, PurchaseType purchaseType)
			: base(name, description, itemId, purchaseType) { CurrencyAmount = currencyAmount; CurrencyItemId = currencyItemId; }
	}

	public class VirtualCategory
	{
		public string Name;
		public List<string> GoodItemIds;
		public VirtualCategory(string name, List<string> goodItemIds) { Name = name; GoodItemIds = goodItemIds; }
	}

	public class InsufficientFundsException : Exception
	{
		public InsufficientFundsException(string itemId) : base("InsufficientFunds: not enough to buy " + itemId) { }
	}

	public static class Events
	{
		public static event Action<PurchasableVirtualItem> OnItemPurchased;
		public static event Action<VirtualCurrency, int, int> OnCurrencyBalanceChanged;

		internal static void ItemPurchased(PurchasableVirtualItem item) { if (OnItemPurchased != null) OnItemPurchased(item); }
		internal static void CurrencyBalanceChanged(VirtualCurrency c, int balance, int added) { if (OnCurrencyBalanceChanged != null) OnCurrencyBalanceChanged(c, balance, added); }
	}

	public static class StoreController
	{
		internal static Dictionary<string, VirtualItem> Items = new Dictionary<string, VirtualItem>();
		internal static bool Open;
		static string storedFor;

		// As the library does, the items stored by the device's first initialization are kept until the
		// assets' version changes (StoreLoader initializes again each time the store opens).
		public static void Initialize(IStoreAssets assets)
		{
			string key = Application.persistentDataPath + "#" + assets.GetVersion();
			if (key == storedFor) return;
			storedFor = key;
			Items = new Dictionary<string, VirtualItem>();
			IEnumerable<VirtualItem> all = assets.GetCurrencies().Cast<VirtualItem>().Concat(assets.GetGoods())
				.Concat(assets.GetCurrencyPacks()).Concat(assets.GetNonConsumableItems());
			foreach (VirtualItem i in all) Items[i.ItemId] = i;
		}
		public static void StoreOpening() { Open = true; }
		public static void StoreClosing() { Open = false; }
	}

	public static class StoreInventory
	{
		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "store_balances.txt"); } }

		static Dictionary<string, int> Load()
		{
			Dictionary<string, int> d = new Dictionary<string, int>();
			if (File.Exists(FilePath))
				foreach (string line in File.ReadAllLines(FilePath))
				{
					int eq = line.LastIndexOf('=');
					if (eq > 0) d[line.Substring(0, eq)] = int.Parse(line.Substring(eq + 1), CultureInfo.InvariantCulture);
				}
			return d;
		}

		static int Add(string itemId, int amount)
		{
			Dictionary<string, int> d = Load();
			int balance;
			d.TryGetValue(itemId, out balance);
			d[itemId] = balance += amount;
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllLines(FilePath, d.Select(e => e.Key + "=" + e.Value.ToString(CultureInfo.InvariantCulture)));
			VirtualItem item;
			if (StoreController.Items.TryGetValue(itemId, out item) && item is VirtualCurrency)
				Events.CurrencyBalanceChanged((VirtualCurrency)item, balance, amount);
			return balance;
		}

		static VirtualItem Find(string itemId)
		{
			VirtualItem item;
			if (!StoreController.Items.TryGetValue(itemId, out item)) throw new ArgumentException("VirtualItemNotFound: " + itemId);
			return item;
		}

		/// <summary>
		/// This stub returns the saved balance, or 0, for any id, even one not among the store's
		/// items; Soomla's StoreInventory throws VirtualItemNotFoundException for an unknown id.
		/// </summary>
		public static int GetItemBalance(string itemId)
		{
			int balance;
			Load().TryGetValue(itemId, out balance);
			return balance;
		}

		public static void GiveItem(string itemId, int amount)
		{
			VirtualCurrencyPack pack = Find(itemId) as VirtualCurrencyPack;
			if (pack != null) Add(pack.CurrencyItemId, pack.CurrencyAmount * amount);
			else Add(itemId, amount);
		}

		/// <summary>
		/// In this stub a market purchase finishes within this call, giving the item and raising
		/// OnItemPurchased before it returns; in Soomla the market purchase is asynchronous, and
		/// the event comes later from the billing service.
		/// </summary>
		public static void BuyItem(string itemId)
		{
			PurchasableVirtualItem item = Find(itemId) as PurchasableVirtualItem;
			if (item == null) throw new ArgumentException(itemId + " can't be bought");
			PurchaseWithVirtualItem withItem = item.PurchaseType as PurchaseWithVirtualItem;
			if (withItem != null)
			{
				if (GetItemBalance(withItem.ItemId) < withItem.Amount) throw new InsufficientFundsException(itemId);
				Add(withItem.ItemId, -withItem.Amount);
			}
			else if (!StoreController.Open || !AppStore.Purchase(((PurchaseWithMarket)item.PurchaseType).MarketItem))
				return;
			GiveItem(itemId, 1);
			Events.ItemPurchased(item);
		}
	}
}
