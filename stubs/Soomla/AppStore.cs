// Stand-in for the app store's billing service: there is no store account here, so every purchase
// is answered unpaid (cancelled). Only a test's own code may set TestPays.
using System;

namespace com.soomla.unity
{
	public static class AppStore
	{
		public static bool TestPays = false;

		public static bool Purchase(MarketItem item)
		{
			Console.Error.WriteLine("[AppStore] " + item.ProductId + " " + item.Price + ": " + (TestPays ? "paid" : "cancelled"));
			return TestPays;
		}
	}
}
