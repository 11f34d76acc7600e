// H1–H12 and H15: the home screen (LandingPage) in the player's store scene, driven by the player's commands.
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using com.soomla.unity;
using Xunit;

public class HomeTests
{
	static GameObject F(string name) { return GameObject.Find(name); }
	/// <summary>
	/// The home screen's LandingPage script, found on the object named LoadingPage.
	/// </summary>
	static LandingPage Page { get { return F("LoadingPage").GetComponent<LandingPage>(); } }
	/// <summary>
	/// Counts the bubble clones in the scene, so bubbles made and destroyed can be tracked.
	/// </summary>
	static int Bubbles { get { return Engine.SceneObjects.Count(g => g.name == "Bubble(Clone)"); } }
	static string SpriteOf(string name) { return F(name).GetComponent<tk2dSprite>().CurrentSpriteName; }
	static float Y(string name) { return F(name).transform.position.y; }
	static void Tap(string name) { Harness.Do("tap " + name); }
	/// <summary>
	/// A book for the owned list, named BookN with scene SceneN for id N; its sprite name is the
	/// cover's file name, as H15 shows.
	/// </summary>
	static Book B(int id, string sprite = "none", bool downloading = false)
	{
		return new Book { id = id, name = "Book" + id, SceneName = "Scene" + id, SpriteName = sprite, isdownloading = downloading };
	}

	// The home screen once the store's start-up downloads are done (nothing else touches the owned books then).
	static void Home(params Book[] owned)
	{
		Harness.Start();
		// Waits in real time for the start-up download to write SoonBook/Cover.png into the data
		// folder, then lets a few more frames run.
		Harness.Until(() => File.Exists(Path.Combine(Harness.DataPath, "SoonBook", "Cover.png")));
		Harness.Run(0.2f);
		OwnedBooks.ownedbooks.AddRange(owned);
	}

	/// <summary>
	/// Runs 0.1 s after the start so the first frames' start-up code has run before the checks.
	/// </summary>
	static void Started() { Harness.Start(); Harness.Run(0.1f); }

	// The same device started again.
	static void Restarted() { Harness.Restart(); Harness.Run(0.1f); }

	[Fact]
	public void H1_StartsOnADaySkyWithMusicACloudAndBubblesUpToTheClamp()
	{
		Harness.Start();
		// The clamp is set before the first frame runs, so it holds from the first bubble.
		Page.bubbleclamp = 2;
		Harness.Run(0.1f);
		// Day start: sky colour r 0.651 and b 1, both blend materials at 0, and only the first
		// audio source, the day track, playing.
		Assert.Equal(1, Camera.main.backgroundColor.b, 3);
		Assert.Equal(0.651, Camera.main.backgroundColor.r, 3);
		Assert.Equal(0, Page.M1.GetFloat("_Blend"));
		Assert.Equal(0, Page.M2.GetFloat("_Blend"));
		AudioSource[] music = Page.gameObject.GetComponents<AudioSource>();
		Assert.True(music[0].isPlaying && !music[1].isPlaying);
		tk2dAnimatedSprite elephant = F("Elephant").GetComponent<tk2dAnimatedSprite>();
		Assert.True(elephant.IsPlaying("Bubble"));
		GameObject cloud = F("Cloud(Clone)");
		float start = cloud.transform.position.x;
		// The cloud starts at a side boundary, x of 26 either way.
		Assert.Equal(26, Mathf.Abs(start), 1);
		// One bubble by 2.1 s, a second by about 10 s, and never a third because of the clamp of
		// 2, even 960 steps later.
		Harness.Run(2.1f);
		Assert.Equal(1, Bubbles);
		Harness.Run(8);
		Assert.Equal(2, Bubbles);
		Assert.True(elephant.IsPlaying("IdleBlink"));
		// The cloud crosses from one boundary to the other in 30-40 s, then sets off again.
		float min = start, max = start;
		for (int i = 0; i < 32 * 30; i++)
		{
			Engine.Step();
			min = Mathf.Min(min, cloud.transform.position.x);
			max = Mathf.Max(max, cloud.transform.position.x);
		}
		// Over those 960 steps the cloud reaches past 25.9 on both sides and still has a tween for
		// its next crossing.
		Assert.True(min < -25.9f && max > 25.9f);
		Assert.NotNull(cloud.GetComponent<iTween>());
		Assert.Equal(2, Bubbles);
		// The app version is stored as 1 on start.
		Assert.Equal(1, PlayerPrefs.GetFloat("Appver"));
	}

	[Fact]
	public void H2_TappedBubbleHidesBurstsAndGoesWhileTheElephantBlowsAnother()
	{
		Started();
		Harness.Run(2.1f);
		GameObject bubble = F("Bubble(Clone)");
		Tap("Bubble(Clone)");
		// The tap hides the bubble at once, plays its sound and spawns a burst; the object stays
		// until between 1.8 s and 2.1 s, by when a new visible bubble has replaced it.
		Assert.False(bubble.renderer.enabled);
		Assert.True(bubble.audio.isPlaying);
		Assert.NotNull(F("BubbleBurst(Clone)"));
		Harness.Run(1.8f);
		Assert.True(bubble);
		Harness.Run(0.3f);
		Assert.False(bubble);
		Assert.Equal(1, Bubbles);
		Assert.True(F("Bubble(Clone)").renderer.enabled);
	}

	[Fact]
	public void H3_BushShakesAndSettles()
	{
		Started();
		Vector3 at = F("Bush").transform.position;
		Tap("Bush");
		Harness.Run(0.2f);
		// The shake moves the bush within 0.2 s; by 0.8 s it is back exactly where it was and its
		// tween is gone.
		Assert.True((F("Bush").transform.position - at).magnitude > 0);
		Harness.Run(0.6f);
		Assert.Equal(at, F("Bush").transform.position);
		Assert.Null(F("Bush").GetComponent<iTween>());
	}

	[Fact]
	public void H4_SocialBubblesBurstOpenTheirPageAndShowAgain()
	{
		Started();
		GameObject fb = F("Facebook");
		Tap("Facebook");
		Assert.False(fb.renderer.enabled);
		Assert.NotNull(F("BubbleBurst(Clone)"));
		// The page is not opened at the tap but after the burst; within 0.5 s the bubble shows
		// again, and each social bubble opens its own URL in tap order.
		Assert.Empty(Application.OpenedURLs);
		Harness.Run(0.5f);
		Assert.True(fb.renderer.enabled);
		Tap("Twitter");
		Harness.Run(0.5f);
		Assert.Equal(new[] { "http://www.facebook.com/storyappexample", "http://twitter.com/storyappexample" }, Application.OpenedURLs);
	}

	[Fact]
	public void H5_SunAndMoonTurnDayToNightAndBackAndTheMushroomTogglesAtNight()
	{
		Started();
		Vector3 sky = F("Sun").transform.position, waiting = F("Moon").transform.position;
		Tap("NightMushroomOn");
		// Tapping the mushroom by day hides it.
		Assert.False(F("NightMushroomOn").renderer.enabled);
		Tap("Sun");
		// Tapping the sun brings night within 1.6 s: both blends reach 1, the sky's blue drops to
		// 0.424 and the star emitter is on.
		Harness.Run(1.6f);
		Assert.True(Page.M1.GetFloat("_Blend") >= 1 && Page.M2.GetFloat("_Blend") >= 1);
		Assert.Equal(0.424, Camera.main.backgroundColor.b, 3);
		Assert.True(Page.stargenerator.emit);
		Tap("Moon");
		Harness.Run(3.5f);
		// After the moon tap the two bodies have swapped places, the night track plays and the
		// mushroom is shown again.
		Assert.True((F("Moon").transform.position - sky).magnitude < 0.01f);
		Assert.True((F("Sun").transform.position - waiting).magnitude < 0.01f);
		AudioSource[] music = Page.gameObject.GetComponents<AudioSource>();
		Assert.True(music[1].isPlaying && !music[0].isPlaying);
		Assert.True(F("NightMushroomOn").renderer.enabled);
		// At night the mushroom tap hides it; tapping the moon then brings back day within 5 s,
		// with the sun in the sky, blends at 0, no stars, the day track and the mushroom still
		// hidden.
		Tap("NightMushroomOn");
		Assert.False(F("NightMushroomOn").renderer.enabled);
		Tap("Moon");
		Harness.Run(5);
		Assert.True((F("Sun").transform.position - sky).magnitude < 0.01f);
		Assert.True(Page.M1.GetFloat("_Blend") <= 0 && !Page.stargenerator.emit);
		Assert.Equal(1, Camera.main.backgroundColor.b, 3);
		Assert.True(music[0].isPlaying && !music[1].isPlaying);
		Assert.False(F("NightMushroomOn").renderer.enabled);
	}

	[Fact]
	public void H6_RockShowsAndHidesTheSettings()
	{
		Started();
		GameObject rock = F("Rock"), settings = rock.transform.FindChild("SettingsON").gameObject;
		Tap("Rock");
		Assert.False(rock.renderer.enabled);
		// The rock tap hides the rock, shows its SettingsON child and plays a sound; a second tap
		// reverses both.
		Assert.True(settings.activeSelf && rock.audio.isPlaying);
		Tap("Rock");
		Assert.True(rock.renderer.enabled);
		Assert.False(settings.activeSelf);
	}

	[Fact]
	public void H7_VolumeMutesTheGuiButtonUnmutesAndTheChoiceIsReadBack()
	{
		Started();
		// The GUI item with content " " is the unmute button, drawn only while muted, at (0, 735)
		// and 65 by 65.
		Assert.False(Harness.Drawn(" "));
		Tap("Volume");
		Assert.True(AudioListener.pause);
		Assert.Equal(0, AudioListener.volume);
		Assert.Equal("soundOFF", SpriteOf("Volume"));
		// Muting pauses the listener, sets its volume to 0 and stores IsMute as the string True.
		Assert.Equal("True", PlayerPrefs.GetString("IsMute"));
		Assert.Equal(new Rect(0, 735, 65, 65), Harness.Item(" ").Rect);
		Harness.TapGui(" ");
		Assert.False(AudioListener.pause);
		Assert.Equal(1, AudioListener.volume);
		Assert.Equal("soundON", SpriteOf("Volume"));
		Assert.True(Page.gameObject.GetComponents<AudioSource>()[0].isPlaying);
		// Volume toggles from the stored choice, and the next start reads it back.
		Tap("Volume");
		// After a restart with the same data folder the stored mute is applied again, so the
		// pause, the sprite and the button come back.
		Restarted();
		Assert.True(AudioListener.pause);
		Assert.Equal("soundOFF", SpriteOf("Volume"));
		Assert.True(Harness.Drawn(" "));
		Tap("Volume");
		Assert.False(AudioListener.pause);
		Assert.False(Harness.Drawn(" "));
	}

	[Fact]
	public void H8_LanguageSwitchesTheSpritesAndPopupsAndIsKept()
	{
		string[] names = { "StorePicket", "BooksPicket", "Back", "ExitScroll", "Restore", "Language" };
		Started();
		// Each named object shows its English sprite until Language is tapped, then its Arabic
		// one; the Language button shows the other language's label.
		Assert.Equal(new[] { "DayStore", "DayBooks", "Day_Back", "ExitPaperScroll", "restore", "AR2" }, names.Select(SpriteOf));
		Tap("Language");
		string[] arabic = { "night and dayArabic-32", "night and dayArabic-31", "DayBackAr", "ExitPaperScrollScreenAr", "restoreAR", "EN" };
		Assert.Equal(arabic, names.Select(SpriteOf));
		// With no network, Restore shows the Arabic no-internet popup.
		Harness.Do("network none");
		Tap("Restore");
		Assert.True(Harness.Drawn("nointernetaccess_Ar"));
		Harness.TapGui("exit");
		// The Arabic choice outlives a restart and also picks the Arabic credits; switching back
		// stores IsArabic as False.
		Restarted();
		Assert.Equal(arabic, names.Select(SpriteOf));
		Tap("Credits");
		Assert.True(Harness.Drawn("aboutGarnebexAR"));
		Harness.TapGui("exit");
		Tap("Language");
		Assert.Equal("DayStore", SpriteOf("StorePicket"));
		Assert.Equal("False", PlayerPrefs.GetString("IsArabic"));
	}

	[Fact]
	public void H9_CreditsLinksVersionTeamScreenExitsAndBlocksOtherButtons()
	{
		Harness.Start();
		// Waits for Appver to be stored so the credits can show Version 1.0.
		Harness.Until(() => PlayerPrefs.GetFloat("Appver") == 1);
		Tap("Credits");
		Assert.True(Harness.Drawn("aboutGarnebex") && Harness.Drawn("Version 1.0"));
		foreach (string link in new[] { "website", "facebook", "gplus", "instagram", "pinterest", "twitter", "Email", "youtube" })
			Harness.TapGui(link);
		// Each of the eight link buttons opens its own URL, with the youtube button's URL last.
		Assert.Equal(8, Application.OpenedURLs.Distinct().Count());
		Assert.Equal("http://www.youtube.com/user/storyappexample", Application.OpenedURLs.Last());
		// While the credits are open the bush ignores taps and gets no tween; once both screens
		// are closed it shakes again.
		Tap("Bush");
		Assert.Null(F("Bush").GetComponent<iTween>());
		// The credits icon swaps the about screen for the team credits; the first exit returns to
		// about and the second closes it.
		Harness.TapGui("creditsIcon");
		Assert.True(Harness.Drawn("credits") && !Harness.Drawn("aboutGarnebex"));
		Harness.TapGui("exit");
		Assert.True(Harness.Drawn("aboutGarnebex"));
		Harness.TapGui("exit");
		Assert.False(Harness.Drawn("aboutGarnebex"));
		Tap("Bush");
		Assert.NotNull(F("Bush").GetComponent<iTween>());
	}

	[Fact]
	public void H10_PulleyAndExternalDropTheScrollOnceNoLiftsItYesQuits()
	{
		Started();
		Tap("Exit");
		Harness.Run(2);
		// Within 2 s the exit pulley rises to y 19 and the scroll drops to y 0; External then
		// leaves the scroll there.
		Assert.Equal(19, Y("Exit"), 2);
		Assert.Equal(0, Y("ExitScroll"), 2);
		Tap("External");
		Harness.Run(1.2f);
		Assert.Equal(0, Y("ExitScroll"), 2);
		Tap("No");
		Harness.Run(1.2f);
		// No lifts the scroll back to y 25 and the pulley back to y 9; only Yes, not the pulley,
		// sets the quit flag.
		Assert.Equal(25, Y("ExitScroll"), 2);
		Assert.Equal(9, Y("Exit"), 2);
		Tap("Exit");
		Harness.Run(2);
		Assert.False(Engine.Quit);
		Tap("Yes");
		Assert.True(Engine.Quit);
	}

	// A swipe (screen y from, to) past the last or first row: that row's short scale shake, seen mid-swipe.
	static iTween EdgeShake(string row, float from, float to)
	{
		// The drag is queued and three frames stepped so the tween is read mid-swipe, before a 0.2
		// s run; a null result means no shake had started.
		Input.QueueDrag(new Vector2(640, from), new Vector2(640, to), 2);
		for (int i = 0; i < 3; i++) Engine.Step();
		iTween shake = F(row).GetComponent<iTween>();
		Harness.Run(0.2f);
		return shake;
	}

	[Fact]
	public void H11_ShelfLaysOutThreeARowSwipesSelectRowsAndShakesTheEdge()
	{
		// Four books: 11 has a cover sprite, 13 is still downloading, 12 and 14 are plain.
		Home(B(11, "cover1"), B(12), B(13, "none", true), B(14));
		Tap("BooksPicket");
		Harness.Run(1.5f);
		// The shelf is at camera x 40; rows hold three books 10 units apart at x 27, 37 and 47, so
		// Book14 starts Row1.
		Assert.Equal(40, Camera.main.transform.position.x, 2);
		Assert.Equal(new[] { 27f, 37f, 47f }, F("Row0").transform.Cast<Transform>().Select(t => t.position.x));
		Assert.Equal("Book14", F("Row1").transform.GetChild(0).name);
		GameObject loading = F("Book13");
		// A downloading book is dimmed to red 0.5, shows its Downloading child and has its
		// collider off; a plain book's indicator stays hidden.
		Assert.Equal(0.5f, loading.renderer.material.color.r);
		Assert.True(loading.transform.FindChild("Downloading").renderer.enabled);
		Assert.False(loading.collider.enabled || F("Book12").transform.FindChild("Downloading").renderer.enabled);
		// Waits in real time for Book11's cover to arrive.
		Harness.Until(() => F("Book11").renderer.material.mainTexture != null);
		Harness.Run(1);
		Assert.Equal(10, Y("Row1"), 1);
		// Row1 starts at y 10; a drag from 300 to 500 moves both rows down 12, bringing Row1 to -2
		// and Row0 to -14.
		Harness.Do("drag 640 300 640 500");
		Harness.Run(1);
		Assert.Equal(-2, Y("Row1"), 1);
		Assert.Equal(-14, Y("Row0"), 1);
		// Swiping past the last row only shakes Row1 and leaves it at -2; the reverse drag brings
		// Row0 back to -2, and a swipe past it shakes Row0.
		Assert.NotNull(EdgeShake("Row1", 500, 300));
		Harness.Run(1);
		Assert.Equal(-2, Y("Row1"), 1);
		Harness.Do("drag 640 500 640 300");
		Harness.Run(1);
		Assert.Equal(-2, Y("Row0"), 1);
		Assert.NotNull(EdgeShake("Row0", 300, 500));
		// Back removes the Books object and returns the camera to x 0.
		Tap("Back");
		Harness.Run(1.5f);
		Assert.Null(F("Books"));
		Assert.Equal(0, Camera.main.transform.position.x, 2);
	}

	[Fact]
	public void H11_NoBooksPopupBlocksTapsClosesAndGoesToTheStore()
	{
		Home();
		Tap("BooksPicket");
		Harness.Run(1.5f);
		// With no owned books the shelf shows the noBooks popup, and Back does nothing while it is
		// open.
		Assert.True(Harness.Drawn("noBooks") && Harness.Drawn("GoToStore"));
		Tap("Back");
		Harness.Run(1.5f);
		Assert.Equal(40, Camera.main.transform.position.x, 2);
		Harness.TapGui("exit");
		Assert.False(Harness.Drawn("noBooks"));
		// Once the popup is closed, External returns the camera home; GoToStore instead leaves the
		// home screen, so LoadingPage is gone.
		Tap("External");
		Harness.Run(1.5f);
		Assert.Equal(0, Camera.main.transform.position.x, 2);
		Tap("BooksPicket");
		Harness.Run(1.5f);
		Harness.TapGui("GoToStore");
		Harness.Run(1.5f);
		Assert.Null(F("LoadingPage"));
		Assert.Equal(0, Camera.main.transform.position.x, 2);
	}

	[Fact]
	public void H12_TappingAShelfBookOpensItInTheReader()
	{
		Book book = B(11);
		book.Animated = book.HasSound = true;
		Home(book);
		Tap("BooksPicket");
		Harness.Run(1.5f);
		Material cover = F("Book11").renderer.material;
		// The tap is queued at the book's screen point, worked out through the main camera, and
		// two frames handle it before the checks.
		Input.QueueTap(Camera.main.WorldToScreenPoint(F("Book11").transform.position));
		Engine.Step();
		Engine.Step();
		// Opening loads ReadScene with the book's folder, store as the scene to return to, the
		// Animated and HasSound flags copied and demo off; the tapped cover is dimmed to red 0.5.
		Assert.Equal("ReadScene", Application.loadedLevelName);
		Assert.Equal("Scene11", ReadingScript.FolderName);
		Assert.Equal("store", ReadingScript.lastscene);
		Assert.True(ReadingScript.Animated && ReadingScript.Hassounds && !ReadingScript.Demo);
		Assert.Equal(0.5f, cover.color.r);
	}

	[Fact]
	public void H15_OwnedBooksGetCoversFromTheSavedFileOrTheCoversHost()
	{
		Harness.Start();
		string dir = Path.Combine(Harness.DataPath, "Garnebex", "Textures", "Covers");
		Directory.CreateDirectory(dir);
		// A 3-by-5 PNG saved in the covers folder is picked up for the book whose sprite name
		// matches the file name; its height of 5 shows it came from the file.
		File.WriteAllBytes(Path.Combine(dir, "saved.png"), new Texture2D(3, 5).EncodeToPNG());
		Book saved = B(4, "saved"), fetched = B(2, "cover2");
		OwnedBooks.ownedbooks.AddRange(new[] { saved, fetched });
		Harness.Until(() => saved.Cover != null);
		Assert.Equal(5, saved.Cover.height);
		// A book with no saved file gets its cover from the covers host, and the download is saved
		// there as cover2.png.
		Harness.Until(() => File.Exists(Path.Combine(dir, "cover2.png")));
		Assert.NotNull(fetched.Cover);
	}
}
