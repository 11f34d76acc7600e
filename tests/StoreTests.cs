// The store jobs (S1–S12) and the home screen's restore and update (H13, H14), run through StoreLoader
// and LandingPage as the player joins them, against the store server stand-in.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using ArabicSupport;
using com.soomla.unity;
using Xunit;

public class StoreTests
{
	/// <summary>
	/// Only this reachability counts as online for Boot, so carrier-data and offline boots return
	/// without waiting for the title list.
	/// </summary>
	const NetworkReachability Wifi = NetworkReachability.ReachableViaLocalAreaNetwork;

	// A new device (or the same one restarted) whose network is set before its first frame; waits
	// for the startup title list and version check when it is online.
	static void Boot(NetworkReachability network = Wifi, bool restart = false)
	{
		// H14 relies on restart keeping the books bought before. Reachability is set after the
		// harness starts and before the store scene is loaded.
		if (restart) Harness.Restart(); else Harness.Start();
		Application.internetReachability = network;
		// handler is static. Clearing it first means Settled waits for this start's handler, not
		// one left by an earlier test.
		StoreLoader.handler = null;
		Engine.LoadNow("store");
		Engine.Step();
		if (network == Wifi)
			Settled();
	}

	static void Settled()
	{
		// PlayerPrefs.GetFloat gives 0 for a missing key, so xmlver above 0 means the version
		// check has stored its answer. The 0.2 s after that lets the screen catch up.
		Harness.Until(() => StoreLoader.handler != null && PlayerPrefs.GetFloat("xmlver") > 0);
		Harness.Run(0.2f);
	}

	static void Restart()
	{
		StoreLoader.handler = null;
		Harness.Restart();
		Settled();
	}

	static void OpenStore()
	{
		Harness.Do("tap StorePicket");
		// The store counts as open once the first book box, BookBG1, is drawn.
		Harness.Until(() => Harness.Drawn("BookBG1"));
	}

	// Steps frames for that much real time (answers from the server arrive meanwhile).
	static void Wait(int ms)
	{
		// This is real time, not engine time, with 5 ms sleeps between frames. S1 uses 300 ms so
		// the failed download has its error up for a while before cancel.
		DateTime end = DateTime.UtcNow.AddMilliseconds(ms);
		while (DateTime.UtcNow < end) { Engine.Step(); System.Threading.Thread.Sleep(5); }
	}

	// The n-th book box of the grid, selected or not.
	static Rect Box(int n) { return GUI.LastFrame.Where(i => i.Content == "BookBG1" || i.Content == "ClickedBookBG1").ElementAt(n).Rect; }

	/// <summary>
	/// The home screen counts as shown while a LoadingPage object exists.
	/// </summary>
	static bool Home { get { return Harness.Find("LoadingPage") != null; } }
	static string Data(string path) { return Path.Combine(Harness.DataPath, path); }
	static string Served(string path) { return Path.Combine(Harness.Content, path); }
	static bool Owns(int id) { return OwnedBooks.ownedbooks.Any(b => b.id == id); }
	static bool Label(string part) { return GUI.LastFrame.Any(i => i.Kind == "label" && i.Content.Contains(part)); }

	static bool Purchased(int id)
	{
		string f = Served("purchases.txt");
		// Each line of the served purchases.txt is "deviceId,bookId". A missing file counts as no
		// purchase.
		return File.Exists(f) && File.ReadAllLines(f).Contains(SystemInfo.deviceUniqueIdentifier + "," + id);
	}

	// Buys the free book and waits until its bundles and XML.xml are saved and it reads Read.
	static List<string> BuyFree()
	{
		List<string> progress = new List<string>();
		Harness.TapGui("Free");
		Harness.Until(() =>
		{
			// The lambda runs on every check, so each drawn progress label such as "(4/4): 37.5 %"
			// can be added many times. The pattern allows one digit on each side of the slash.
			progress.AddRange(GUI.LastFrame.Where(i => Regex.IsMatch(i.Content, @"^\(\d/\d\): [\d.]+ %$")).Select(i => i.Content));
			return Harness.Drawn("ReadB") && File.Exists(Data("FreeBook/XML.xml"));
		});
		return progress;
	}

	// Moves a served file or folder away for the test's body, then puts it back.
	static void Without(string path, Action body)
	{
		string p = Served(path), away = p + ".away";
		// A file or folder is moved to "<path>.away". The finally block moves it back even when an
		// assert in body throws, so later tests find the served content whole.
		if (Directory.Exists(p)) Directory.Move(p, away); else File.Move(p, away);
		try { body(); }
		finally { if (Directory.Exists(away)) Directory.Move(away, p); else File.Move(away, p); }
	}

	[Fact]
	public void S1_StorePicketShowsTheGridOfTheCatalog()
	{
		Boot();
		OpenStore();
		Assert.False(Home);
		// The catalog shows four titles and the comic's description. It offers one free book, two
		// to buy, one demo and a coming-soon box.
		foreach (string name in new[] { "The Elephant's Bubbles", "The Moon Rabbit", "The Lost Kite", "The Sleeping Mushroom" })
			Assert.True(Label(name));
		Assert.True(Label("A bedtime comic about the night sky."));
		Assert.Single(GUI.LastFrame, i => i.Content == "Free");
		Assert.Equal(2, GUI.LastFrame.Count(i => i.Content == "BuyB"));
		Assert.Single(GUI.LastFrame, i => i.Content == "Demo");
		Assert.True(Harness.Drawn("comingSoon"));
		// Waits for that drawn item to go before checking that PaidBook's cover was saved. The
		// coin label at the right, past x 1000, reads 0.
		Harness.Until(() => !Harness.Drawn("garnebex"));
		Assert.True(File.Exists(Data("PaidBook/Cover.png")));
		Assert.Equal("0", GUI.LastFrame.Single(i => i.Kind == "label" && i.Rect.x > 1000).Content);
	}

	[Fact]
	public void S1_OfflineShowsNoInternetAndItsExitGoesHome()
	{
		Boot(NetworkReachability.NotReachable);
		Harness.Run(0.2f);
		Harness.Do("tap StorePicket");
		Assert.True(Harness.Drawn("nointernetaccess"));
		Harness.TapGui("exit");
		Harness.Run(0.2f);
		Assert.True(Home);
		// With no network the store downloads nothing, so no title list file is saved.
		Assert.False(File.Exists(Data("Garnebex/TitleList1.xml")));
	}

	[Fact]
	public void S1_CarrierDataAsksFirst_CancelGoesHome_OkDownloads()
	{
		Boot(NetworkReachability.ReachableViaCarrierDataNetwork);
		Harness.Run(0.5f);
		Harness.Do("tap StorePicket");
		// On carrier data the store asks first. Cancel goes home, and OK downloads and saves the
		// title list.
		Assert.True(Harness.Drawn("dataMobile"));
		Harness.TapGui("cancel");
		Harness.Run(0.2f);
		Assert.True(Home);
		Harness.Do("tap StorePicket");
		Harness.TapGui("ok");
		Harness.Until(() => Harness.Drawn("BookBG1"));
		Assert.True(File.Exists(Data("Garnebex/TitleList1.xml")));
	}

	[Fact]
	public void S1_FailedDownloadShowsErrorWithRetryAndCancel()
	{
		Without("catalog.xml", () =>
		{
			// Booting offline skips the start-up download. Switching to Wi‑Fi afterwards makes the
			// tap on the store the first attempt, and it fails without catalog.xml.
			Boot(NetworkReachability.NotReachable);
			Application.internetReachability = Wifi;
			Harness.Do("tap StorePicket");
			Harness.Until(() => Harness.Drawn("error"));
			Wait(300);
			Harness.TapGui("cancel");
			Harness.Run(0.2f);
			Assert.True(Home);
			Harness.Do("tap StorePicket");
			Harness.Until(() => Harness.Drawn("error"));
		});
		// Retry is tapped only after Without has put catalog.xml back, so this download succeeds.
		Harness.TapGui("retry");
		Harness.Until(() => Harness.Drawn("BookBG1"));
	}

	[Fact]
	public void S2_BookBoxShowsDetailsUnderItsRow_AgainCloses_ArabicIsShaped()
	{
		Boot();
		OpenStore();
		// Index 1 is the second box, the paid book. Its details push the fourth box below the
		// row's closed height of 360, and tapping the selected box closes them again.
		Harness.TapGui("BookBG1", 1);
		Assert.True(Harness.Drawn("ClickedBookBG1"));
		Assert.True(Label("Synopsis:\nA rabbit climbs a ladder of stars to visit the moon."));
		Assert.True(Label("Price: 150  -  discount: 0  -  price after discount: 150"));
		Assert.True(Label("Number Of Pages: 2"));
		Assert.True(Label("Age: 4-8"));
		Assert.True(Label("Features: Interactive"));
		Assert.True(Label("Authors:\nLaila Hassan, Youssef Adel"));
		Assert.True(Box(3).y > 360);
		Harness.TapGui("ClickedBookBG1");
		Assert.False(Label("Synopsis:"));
		Assert.Equal(360, Box(3).y);

		// Once IsArabic is "True", labels are shaped with ArabicFixer.Fix. The wrapped synopsis
		// must still contain the two words as one shaped pair.
		PlayerPrefs.SetString("IsArabic", "True");
		Harness.TapGui("BookBG1", 1);
		Assert.Contains(GUI.LastFrame, i => i.Content == ArabicFixer.Fix("أرنب القمر"));
		Assert.True(Label(ArabicFixer.Fix("عدد الصفحات: 2")));
		// The synopsis is wrapped with its words kept apart.
		Assert.True(Label(ArabicFixer.Fix("سلما من")));
	}

	[Fact]
	public void S3_DragScrollsTheGrid_NotUnderAPopup()
	{
		Boot();
		OpenStore();
		Harness.TapGui("BookBG1", 0);
		float y = Box(3).y;
		Harness.TapGui("discount");
		// With the discount popup open, a drag leaves the grid where it was. After cancel, an
		// upward drag from 700 to 400 lowers the box's y, and the reverse raises it again.
		Harness.Do("drag 1275 700 1275 400");
		Assert.Equal(y, Box(3).y);
		Harness.TapGui("cancel");
		Harness.Do("drag 1275 700 1275 400");
		Assert.True(Box(3).y < y);
		y = Box(3).y;
		Harness.Do("drag 1275 400 1275 700");
		Assert.True(Box(3).y > y);
	}

	[Fact]
	public void S4_S5_FreeBookIsOwnedDownloadedRecordedAndRead()
	{
		// The store is opened on a new device before its start-up title list and version check are in.
		Harness.Start();
		Application.internetReachability = Wifi;
		// There is no Boot here, so the store is loaded and opened without waiting for Settled.
		Engine.LoadNow("store");
		Engine.Step();
		OpenStore();
		List<string> progress = BuyFree();
		// "(4/4): " is the progress of the fourth of the four bundles, each of which must then
		// load as an AssetBundle.
		Assert.Contains(progress, p => p.StartsWith("(4/4): "));
		foreach (string f in new[] { "PageBackgrounds", "PageFrames", "SpriteAnimation", "Sounds" })
			Assert.NotNull(AssetBundle.CreateFromFile(Data("FreeBook/" + f + ".unity3d")));
		Assert.True(Owns(1) && !OwnedBooks.ownedbooks.Single(b => b.id == 1).Demo);
		Assert.Contains("FreeBook", File.ReadAllText(Data(PlayerPrefs.GetString("OwnedBooksFileName"))));
		// The server's record of the purchase can come after the book is saved, so it is waited
		// for separately.
		Harness.Until(() => Purchased(1));

		Harness.TapGui("ReadB");
		Assert.Equal("ReadScene", Application.loadedLevelName);
		// Reading from the store sets lastscene to "store", so the reader returns there.
		Assert.Equal("store", ReadingScript.lastscene);
		Assert.Equal("FreeBook", ReadingScript.FolderName);
		Assert.True(ReadingScript.Animated && ReadingScript.Hassounds && !ReadingScript.Demo);
	}

	[Fact]
	public void S4_S8_TooFewCoinsOpensTheCoinPage_WherePacksStayUnpaid()
	{
		Boot();
		OpenStore();
		Harness.TapGui("BuyB");
		// With no coins, buying the paid book asks to buy coins instead of taking it. OK opens the
		// coin page, where tapping each pack leaves the balance at 0.
		Assert.True(Harness.Drawn("buycoins"));
		Assert.False(Owns(2));
		Harness.TapGui("cancel");
		Assert.False(Harness.Drawn("buycoins"));
		Harness.TapGui("BuyB");
		Harness.TapGui("ok");
		Harness.Run(0.2f);
		Assert.NotNull(Harness.Find("CoinPage"));
		foreach (string pack in new[] { "StackOfCoins", "BagOfCoins", "ChestOfCoins", "PileOfCoins" })
			Harness.Do("tap " + pack);
		Assert.Equal(0, StoreInventory.GetItemBalance("currency_coin"));
		Assert.Equal("0", Harness.Find("CoinPageText").GetComponent<GUIText>().text);
		Harness.Do("tap back");
		Harness.Run(0.2f);
		Assert.Null(Harness.Find("CoinPage"));
	}

	[Fact]
	public void S4_S7_CodeAndCoinsTogetherBuyThePaidBook_CodesFoundOrNot()
	{
		Boot();
		OpenStore();
		Harness.TapGui("discount");
		Assert.Contains(GUI.LastFrame, i => i.Kind == "textfield");
		// An empty code and "NOPE" are both refused, and no discount is kept after cancel.
		Harness.TapGui("ok");
		Harness.Until(() => Harness.Drawn("wrongCode"));
		Harness.TapGui("retry");
		Harness.Do("type NOPE");
		Harness.TapGui("ok");
		Harness.Until(() => Harness.Drawn("wrongCode"));
		Harness.TapGui("cancel");
		Assert.Empty(OwnedDiscount.owneddiscounts);

		Harness.TapGui("discount");
		Harness.Do("type WELCOME50");
		Harness.TapGui("ok");
		Harness.Until(() => Harness.Drawn("codeActivated"));
		Harness.TapGui("ok");
		DiscountCode code = OwnedDiscount.owneddiscounts.Single();
		// WELCOME50 is for book 2 and worth 50, which brings its price of 150 down to 100.
		Assert.True(code.BookID == 2 && code.Amount == 50);
		Harness.TapGui("BookBG1", 1);
		Assert.True(Label("Price: 150  -  discount: 50  -  price after discount: 100"));

		// Exactly 100 coins buy the book and leave both balances at 0.
		StoreInventory.GiveItem("currency_coin", 100);
		Harness.TapGui("BuyB");
		Harness.Until(() => Owns(2) && Purchased(2) && File.Exists(Data("PaidBook/XML.xml")));
		Assert.Equal(0, StoreInventory.GetItemBalance("currency_coin"));
		Assert.Equal(0, ExampleLocalStoreInfo.CurrencyBalance);
	}

	[Fact]
	public void S6_DemoDownloadsWithoutCharge_ThenReadsAsDemo()
	{
		Boot();
		OpenStore();
		Harness.TapGui("Demo");
		// A demo gets its XML and PageFrames but no SpriteAnimation bundle. It is kept as a demo,
		// charged nothing and not recorded on the server.
		Harness.Until(() => File.Exists(Data("DemoBook/XML.xml")) && File.Exists(Data("DemoBook/PageFrames.unity3d")));
		Assert.True(OwnedBooks.ownedbooks.Single(b => b.id == 3).Demo);
		Assert.False(File.Exists(Data("DemoBook/SpriteAnimation.unity3d")));
		Harness.Run(0.3f);
		Assert.False(Purchased(3));
		Assert.Equal(0, StoreInventory.GetItemBalance("book_3"));
		// Tapping Demo on a demo that is already downloaded opens it in the reader with Demo set.
		Harness.TapGui("Demo");
		Assert.Equal("ReadScene", Application.loadedLevelName);
		Assert.True(ReadingScript.Demo);
		Assert.Equal("DemoBook", ReadingScript.FolderName);
	}

	[Fact]
	public void S9_HomeButtonGoesHome_AndTheStoreOpensAgain()
	{
		Boot();
		OpenStore();
		Harness.TapGui("Home");
		Harness.Run(0.2f);
		Assert.True(Home);
		// The Home button leaves the store. Opening it again draws the grid and its Free button.
		Assert.False(Harness.Drawn("BookBG1"));
		OpenStore();
		Assert.True(Harness.Drawn("Free"));
	}

	[Fact]
	public void S10_FailedBundleShowsError_RetryChecksTheNetworkAndDownloads()
	{
		Boot();
		OpenStore();
		Without("books/FreeBook/Sounds", () =>
		{
			Harness.TapGui("Free");
			Harness.Until(() => Harness.Drawn("error"));
			// With no Sounds folder on the server, the download stops with an error after
			// SpriteAnimation is saved and before Sounds.
			Assert.False(File.Exists(Data("FreeBook/Sounds.unity3d")));
			Assert.True(File.Exists(Data("FreeBook/SpriteAnimation.unity3d")));
			Application.internetReachability = NetworkReachability.NotReachable;
			// Retry checks the network first, so offline it shows nointernetaccess, and exit
			// closes it.
			Harness.TapGui("retry");
			Assert.True(Harness.Drawn("nointernetaccess"));
			Harness.TapGui("exit");
			Assert.False(Harness.Drawn("nointernetaccess"));
			Application.internetReachability = Wifi;
			Harness.TapGui("Home");
			Harness.Run(0.2f);
			// Reopening the store after going home starts the unfinished download again, which
			// still fails while Sounds is missing.
			OpenStore();
			Harness.Until(() => Harness.Drawn("error"));
		});
		// The retry downloads what the failed download, here the one started on opening the store, left out.
		Harness.TapGui("retry");
		Harness.Until(() => File.Exists(Data("FreeBook/Sounds.unity3d")));
	}

	[Fact]
	public void S11_NewerVersionsOnTheServer_DropTheListAndShowInCredits()
	{
		Boot();
		Assert.Equal(1, PlayerPrefs.GetFloat("Appver"));
		string config = Served("config.json"), saved = File.ReadAllText(config);
		try
		{
			// The server now reports XML version 2 and application version 3. After a restart both
			// are stored, the cached title list is removed and the credits show "Version 3.0".
			File.WriteAllText(config, "[{\"CurrentXMLVersion\":\"2\",\"CurrentApplicationVersion\":\"3\"}]");
			Restart();
			Harness.Until(() => PlayerPrefs.GetFloat("Appver") == 3);
			Assert.Equal(2, PlayerPrefs.GetFloat("xmlver"));
			Assert.False(File.Exists(Data("Garnebex/TitleList1.xml")));
			Harness.Do("tap Credits");
			Assert.True(Label("Version 3.0"));
		}
		finally { File.WriteAllText(config, saved); }
	}

	[Fact]
	public void S12_OwnedBooksCodesAndPrefsSurviveARestart()
	{
		Boot();
		OpenStore();
		BuyFree();
		Harness.TapGui("discount");
		Harness.Do("type WELCOME50");
		Harness.TapGui("ok");
		Harness.Until(() => Harness.Drawn("codeActivated"));
		// The owned book, the activated code and AppUpdated set to "true" are all still there
		// after the restart.
		Restart();
		Assert.True(Owns(1));
		Assert.Equal(2, OwnedDiscount.owneddiscounts.Single().BookID);
		Assert.Equal("true", PlayerPrefs.GetString("AppUpdated"));
		OpenStore();
		Assert.True(Harness.Drawn("ReadB"));
	}

	[Fact]
	public void H13_RestoreBringsTheServersBooksBackToTheShelf()
	{
		Boot();
		OpenStore();
		BuyFree();
		Harness.Until(() => Purchased(1));
		// Both the owned-books file and the in-memory list are emptied, so after the restart only
		// the server's purchase record remains.
		File.Delete(Data(PlayerPrefs.GetString("OwnedBooksFileName")));
		OwnedBooks.ownedbooks.Clear();
		Restart();
		Assert.Empty(OwnedBooks.ownedbooks);
		Harness.Do("tap Restore");
		// Restore is finished once book 1 is owned and the Cancel button is gone. It has also
		// written the owned-books file again.
		Harness.Until(() => Owns(1) && !Harness.Drawn("Cancel"));
		Assert.True(File.Exists(Data(PlayerPrefs.GetString("OwnedBooksFileName"))));
		Harness.Do("tap BooksPicket");
		Harness.Run(1.5f);
		Assert.NotNull(Harness.Find("The Elephant's Bubbles"));
	}

	[Fact]
	public void H13_RestoreWithNoBooksOrNoNetwork_CancelAndLosingTheNetwork()
	{
		Boot();
		Harness.Do("tap Restore");
		// A device that has bought nothing gets noBooks. Offline, the restore shows
		// nointernetaccess and never starts its Cancel and spinner.
		Harness.Until(() => Harness.Drawn("noBooks"));
		Harness.TapGui("exit");
		Assert.False(Harness.Drawn("noBooks"));

		Application.internetReachability = NetworkReachability.NotReachable;
		Harness.Do("tap Restore");
		Assert.True(Harness.Drawn("nointernetaccess"));
		Assert.False(Harness.Drawn("Cancel"));

		// On carrier data with no title list yet, the restore waits (the store asks about mobile data).
		Boot(NetworkReachability.ReachableViaCarrierDataNetwork);
		Harness.Run(0.5f);
		Harness.Do("tap Restore");
		Harness.Run(0.5f);
		Assert.True(Harness.Drawn("Cancel") && Harness.Drawn("spinner"));
		Harness.TapGui("Cancel");
		Assert.False(Harness.Drawn("spinner"));

		Boot(NetworkReachability.ReachableViaCarrierDataNetwork);
		Harness.Run(0.5f);
		Harness.Do("tap Restore");
		// Losing the network while the restore waits replaces the spinner with nointernetaccess.
		Harness.Do("network none");
		Harness.Run(0.1f);
		Assert.True(Harness.Drawn("nointernetaccess"));
		Assert.False(Harness.Drawn("spinner"));
	}

	[Fact]
	public void H14_ANewDeviceKeepsItsBooks_AnUpdatedOneResetsOnce()
	{
		Boot();
		OpenStore();
		BuyFree();
		Harness.TapGui("Demo");
		// The demo is owned but, as S6 shows, not recorded as a purchase. That is why only book 1
		// comes back after the reset below.
		Harness.Until(() => Owns(3) && File.Exists(Data("DemoBook/XML.xml")) && Purchased(1));
		Harness.TapGui("Home");
		Harness.Run(0.5f);
		Assert.False(Label("Updating"));
		foreach (NetworkReachability network in new[] { Wifi, NetworkReachability.NotReachable })
		{
			// After restarts both online and offline, the shelf still holds the bought book and
			// the demo without any update running.
			Boot(network, true);
			Harness.Run(0.5f);
			Assert.False(Label("Updating"));
			Harness.Do("tap BooksPicket");
			Harness.Run(1.5f);
			Assert.NotNull(Harness.Find("The Elephant's Bubbles"));
			Assert.NotNull(Harness.Find("The Lost Kite"));
		}

		// A device updated from an older version: its title list is cached and AppUpdated unset.
		PlayerPrefs.SetString("AppUpdated", "");
		StoreLoader.handler = null;
		Harness.Restart();
		// One step instead of Settled, so the Updating label is seen before the reset finishes.
		// The reset rebuilds ownership from the server, which brings back book 1 but not the demo.
		Engine.Step();
		Assert.True(Label("Updating The Application Content Please Don't cancel"));
		Harness.Until(() => Owns(1) && !Label("Updating"));
		Assert.False(Owns(3));
		Assert.True(File.Exists(Data(PlayerPrefs.GetString("OwnedBooksFileName"))));
		// The reset runs only once: after the next restart there is no Updating label and book 1
		// is still owned.
		Restart();
		Assert.False(Label("Updating"));
		Assert.True(Owns(1));
	}
}
