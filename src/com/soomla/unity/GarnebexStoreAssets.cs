using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Xml.Serialization;
using com.soomla.unity;

namespace com.soomla.unity
{
	/// <summary>
	/// Defines the store's economy: one coin currency, four coin packs bought
	/// with real money, one coin-priced good per book (all in the "General"
	/// category) and a non-consumable item that removes ads.
	/// </summary>
	public class GarnebexStoreAssets : IStoreAssets  
	{
		/// <summary>
		/// Static and rebuilt by every constructor, so GetGoods on any instance returns the goods
		/// of the last books list passed in.
		/// </summary>
		public static List<VirtualGood> Goodslist;
		
		
		/// <summary>
		/// Also overwritten by each constructor; an empty books list gives an empty General
		/// category.
		/// </summary>
		public static VirtualCategory GENERAL_CATEGORY;

		/// <summary>
		/// Passed in by the caller and returned unchanged by GetVersion.
		/// </summary>
		int assetVersion;
		List<string> item_ids;
		/// <summary>
		/// Initializes a new instance of the <see cref="com.soomla.unity.GarnebexStoreAssets"/> class,
		/// creating one good per book, priced in coins.
		/// </summary>
		public GarnebexStoreAssets(List<Book> books,int version)
		{
			assetVersion = version;
			Goodslist = new List<VirtualGood>();
			item_ids = new List<string>();
			foreach(Book singlebook in books)
			{
				// Each book becomes a SingleUseVG costing price coins; a price of 150 takes 150
				// from the coin balance per purchase.
				VirtualGood good = new SingleUseVG (
					singlebook.name , // name
					singlebook.description,  // description
					singlebook.item_id,                 // item id
					new PurchaseWithVirtualItem (COIN_CURRENCY_ITEM_ID, singlebook.price)); // the way this virtual good is purchased
				Goodslist.Add (good);
				// Kept in the same order as Goodslist; a repeated item_id is added once per book.
				item_ids.Add(singlebook.item_id);
			}
			GENERAL_CATEGORY = new VirtualCategory ("General", item_ids);
		}
		
		// static initializations
		public static String COIN_CURRENCY_ITEM_ID = "currency_coin";
		/// <summary>
		/// Market product ids; each is passed to PurchaseWithMarket for its pack.
		/// </summary>
		public static String STACK_OF_COINS_PRODUCT_ID = "com.garnebex.stackofcoins";
		public static String BAG_OF_COINS_PRODUCT_ID = "com.garnebex.bagofcoins";
		public static String CHEST_OF_COINS_PRODUCT_ID = "com.garnebex.chestofcoins";
		public static String PILE_OF_COINS_PRODUCT_ID = "com.garnebex.pileofcoins";
	
		
		
		/// <summary>
		/// Bought once with real money and kept; "no_ads" is both its item id and market product
		/// id, at 1.99.
		/// </summary>
		public static NonConsumableItem NO_ADS_NONCONS = new NonConsumableItem(
			"No Ads", 										// name
			"purchase of MANAGED item.", 						// description
			"no_ads",    										// item id
			new PurchaseWithMarket(new MarketItem("no_ads", MarketItem.Consumable.NONCONSUMABLE, 1.99))); // purchase type and details
		
		
		// the coin currency and its four coin packs
		public static VirtualCurrency COIN_CURRENCY = new VirtualCurrency (
			"Coins",                                                // name
			"",                                                   // description
			COIN_CURRENCY_ITEM_ID								  // item id
			);
		
		/// <summary>
		/// The item id suffix matches the coin amount, here 100 coins for 0.99.
		/// </summary>
		public static VirtualCurrencyPack STACK_OF_COINS = new VirtualCurrencyPack (
			"Stack Of Coins", 													// name
			"a stack of coins",										// description
			"coins_100",													// item id
			100,															// number of currencies in the pack
			COIN_CURRENCY_ITEM_ID,                                      // the currency associated with this pack
			new PurchaseWithMarket(STACK_OF_COINS_PRODUCT_ID, 0.99)); // purchase type and product Id
		
		
		public static VirtualCurrencyPack BAG_OF_COINS = new VirtualCurrencyPack (
			"Bag Of Coins", 											        // name
			"Big ol' bag",										    // description
			"coins_550",    												       // item id
			550,															        // number of currencies in the pack
			COIN_CURRENCY_ITEM_ID,                                            // the currency associated with this pack
			new PurchaseWithMarket(BAG_OF_COINS_PRODUCT_ID, 4.99));           // purchase type and product Id
		
		
		public static VirtualCurrencyPack CHEST_OF_COINS = new VirtualCurrencyPack (
			"Chest Of Coins", 										// name
			"a pirate's chest of gold",								// description
			"coins_1200",    											   // item id
			1200,															// number of currencies in the pack
			COIN_CURRENCY_ITEM_ID,                                        // the currency associated with this pack
			new PurchaseWithMarket(CHEST_OF_COINS_PRODUCT_ID, 9.99)); // purchase type and product Id
		
		
		/// <summary>
		/// Bigger packs cost less per coin: 0.99 / 100 is about 0.0099 each, 19.99 / 2800 about
		/// 0.0071.
		/// </summary>
		public static VirtualCurrencyPack PILE_OF_COINS = new VirtualCurrencyPack (
			"Pile Of Coins", 										// name
			"pile, more like pyramid",								// description
			"coins_2800",    											    // item id
			2800,															// number of currencies in the pack
			COIN_CURRENCY_ITEM_ID,                                          // the currency associated with this pack
			new PurchaseWithMarket(PILE_OF_COINS_PRODUCT_ID, 19.99));       // purchase type and product Id
		
			
		#region IStoreAssets implementation

		public int GetVersion ()
		{
			return this.assetVersion;
		}

		public VirtualCurrency[] GetCurrencies ()
		{
			return new VirtualCurrency[] {COIN_CURRENCY};
		}

		public VirtualCategory[] GetCategories ()
		{
			
			return new VirtualCategory[]{GENERAL_CATEGORY};
		}

		public VirtualCurrencyPack[] GetCurrencyPacks ()
		{
			// Packs are returned smallest to largest.
			return new VirtualCurrencyPack[] {STACK_OF_COINS, BAG_OF_COINS, CHEST_OF_COINS, PILE_OF_COINS};
		}

		public VirtualGood[] GetGoods ()
		{
			// Builds a fresh array from the static Goodslist on every call.
			return Goodslist.ToArray();
		}

		public NonConsumableItem[] GetNonConsumableItems ()
		{
			return new NonConsumableItem[] {NO_ADS_NONCONS};
		}

	
		#endregion
	
	}
}
