// The "store" scene: what StoreLoader and LandingPage find or use. World units are 32 px: the camera at
// the origin shows x -20..20, y -12.5..12.5; the shelf screen lies to the right, around x 40.
using com.soomla.unity;
using UnityEngine;

public static class StoreScene
{
	public static void Build()
	{
		GameObject cam = new GameObject("Main Camera") { tag = "MainCamera" };
		cam.transform.position = new Vector3(0, 0, -10);
		cam.AddComponent<Camera>().orthographicSize = 12.5f;
		cam.AddComponent<AudioSource>();
		// Analytics is a root object of its own, holding only NerdFlurryUI.
		new GameObject("Analytics").AddComponent<NerdFlurryUI>();
		new GameObject("Holder") { tag = "holder" }.AddComponent<GUIText>();
		// StoreLoader and LandingPage are given this same texture.
		Texture2D spinner = new Texture2D(64, 64) { name = "spinner" };
		StoreLoader store = cam.AddComponent<StoreLoader>();
		store.Spinner = spinner;
		// The clip lengths become mono samples at 44100 Hz: 0.2 s gives 8820 samples.
		store.buttonclick = Clip("buttonclick", 0.2f);

		// The page is built in the scene and only then made a prefab, at 256, so every object
		// added under it becomes part of the prefab.
		GameObject page = new GameObject("LoadingPage") { tag = "LoadingPage" };
		Transform p = page.transform;
		// The day source is the page's first AudioSource and the night source its second; both
		// play 60 s clips in a loop.
		AudioSource day = page.AddComponent<AudioSource>(), night = page.AddComponent<AudioSource>();
		day.clip = Clip("DayMusic", 60); night.clip = Clip("NightMusic", 60);
		day.loop = night.loop = true;
		LandingPage lp = page.AddComponent<LandingPage>();
		lp.Spinner = spinner;
		lp.M1 = new Material("SkyDayNight");
		lp.M2 = new Material("GroundDayNight");
		lp.MutedButton = new GUIStyle();
		lp.swipeLength = 60; lp.swipeVariance = 0; lp.Gap = 12; lp.bubbleclamp = 6;
		lp.CameraEase = iTween.EaseType.easeInOutSine;
		// The left boundary lies at the view's left edge, x -20, and CelestialMarker lies one full
		// view height, 25 units, below the origin.
		lp.leftBoundary = Empty("LeftBoundary", p, -20, 0);
		lp.ScreenMarker = Empty("ScreenMarker", p, 40, 0);
		lp.CelestialMarker = Empty("CelestialMarker", p, 0, -25);
		lp.cloudboundaryL = Empty("CloudBoundaryL", p, -26, 9);
		lp.cloudboundaryR = Empty("CloudBoundaryR", p, 26, 9);
		Empty("MyBooksPos", p, 40, -2);
		lp.MyElephantMarker = Empty("ElephantMarker", p, -5, -2).transform;
		lp.stargenerator = Empty("Stars", p, 0, 8).AddComponent<ParticleEmitter>();
		// The star emitter starts without emitting.
		lp.stargenerator.emit = false;
		lp.TrailMaker = Empty("Trail", p, 0, 0).AddComponent<ParticleSystem>();

		// Elephant has no tag, so it has no collider and taps pass it by.
		tk2dAnimatedSprite elephant = Sprite<tk2dAnimatedSprite>("Elephant", p, -9, -6, 6, 6, null);
		// Each clip is given frames then fps: Bubble runs 48 frames at 24 fps for 2 s, and
		// IdleBlink and Sleep run 2 s each; all three play once.
		elephant.anim = new tk2dSpriteAnimation(new tk2dSpriteAnimationClip("Bubble", 48, 24, tk2dSpriteAnimationClip.WrapMode.Once),
			new tk2dSpriteAnimationClip("IdleBlink", 24, 12, tk2dSpriteAnimationClip.WrapMode.Once),
			new tk2dSpriteAnimationClip("Sleep", 24, 12, tk2dSpriteAnimationClip.WrapMode.Once));
		lp.MyElephant = elephant.gameObject;
		// The names after the tag become the collection's sprites, for example soundON and
		// soundOFF.
		lp.volume = Sprite<tk2dSprite>("Volume", p, -18, 10.5f, 2, 2, "Volume", "soundON", "soundOFF");
		lp.language = Sprite<tk2dSprite>("Language", p, -15.5f, 10.5f, 2, 2, "Language", "AR2", "EN");
		Sprite<tk2dSprite>("Credits", p, -13, 10.5f, 2, 2, "Credits");
		Sprite<tk2dSprite>("Restore", p, -10.5f, 10.5f, 2, 2, "Restore", "restore", "restoreAR");
		Sprite<tk2dSprite>("Sun", p, -2, 8, 3, 3, "SunAndMoon");
		// At y 20 the Moon lies above the view's top edge of 12.5.
		Sprite<tk2dSprite>("Moon", p, -2, 20, 3, 3, "SunAndMoon");
		Sprite<tk2dSprite>("Facebook", p, 14, 8, 2.5f, 2.5f, "SocialMedia").gameObject.AddComponent<AudioSource>().clip = Clip("pop", 0.5f);
		Sprite<tk2dSprite>("Twitter", p, 17.5f, 8, 2.5f, 2.5f, "SocialMedia").gameObject.AddComponent<AudioSource>().clip = Clip("pop", 0.5f);
		Sprite<tk2dSprite>("Bush", p, 8, -8, 5, 3, "Bush");
		GameObject shroom = Sprite<tk2dSprite>("NightMushroomOn", p, 2, -9, 2, 2, "Mushroom").gameObject;
		shroom.renderer.enabled = false;
		shroom.AddComponent<AudioSource>().clip = Clip("mushroom", 0.5f);
		GameObject rock = Sprite<tk2dSprite>("Rock", p, -16, -9, 4, 3, "Rock").gameObject;
		rock.AddComponent<AudioSource>().clip = Clip("rock", 0.5f);
		// SettingsON starts inactive, as a child of the rock at the same place.
		Sprite<tk2dSprite>("SettingsON", rock.transform, -16, -9, 4, 3, null).gameObject.SetActive(false);
		Sprite<tk2dSprite>("StorePicket", p, 12, -2, 3, 4, "StorePicket", "DayStore", "night and dayArabic-32");
		Sprite<tk2dSprite>("BooksPicket", p, 16, -2, 3, 4, "BooksPicket", "DayBooks", "night and dayArabic-31");
		// Back shares the BooksPicket tag and stands at x 55, on the shelf screen around x 40.
		Sprite<tk2dSprite>("Back", p, 55, 10, 3, 3, "BooksPicket", "Day_Back", "DayBackAr");
		Sprite<tk2dSprite>("External", p, 57, -10, 2, 2, "Exit");
		// The pulley, the External button and the Yes and No buttons share the Exit tag.
		lp.OrigPulley = Sprite<tk2dSprite>("Exit", p, 10, 9, 2, 4, "Exit").gameObject;
		lp.ExitScroll = Sprite<tk2dSprite>("ExitScroll", p, 0, 25, 20, 14, null, "ExitPaperScroll", "ExitPaperScrollScreenAr").gameObject;
		// Moving Yes and No to z -0.5 puts them nearer the camera at z -10 than the scroll at z 0.
		Sprite<tk2dSprite>("Yes", lp.ExitScroll.transform, -4, 22, 3, 2, "Exit").transform.position = new Vector3(-4, 22, -0.5f);
		Sprite<tk2dSprite>("No", lp.ExitScroll.transform, 4, 22, 3, 2, "Exit").transform.position = new Vector3(4, 22, -0.5f);

		// A null parent makes the bubble a root object, so the prefab holds only the bubble.
		GameObject bubble = Sprite<tk2dSprite>("Bubble", null, 0, 0, 2, 2, "Bubble").gameObject;
		bubble.AddComponent<AudioSource>().clip = Clip("pop", 0.5f);
		lp.bubble = Prefab(bubble);
		lp.cloud = Prefab(Sprite<tk2dSprite>("Cloud", null, 0, 0, 6, 3, null).gameObject);
		// Prefab returns the same object, so the emitter is added to the prefab object itself.
		lp.BubbleBurst = Prefab(new GameObject("BubbleBurst")).AddComponent<ParticleEmitter>();
		GameObject book = new GameObject("Book") { tag = "Book" };
		book.AddComponent<Book>();
		book.AddComponent<MeshRenderer>().size = new Vector2(8, 10);
		book.AddComponent<BoxCollider>();
		// The Downloading child starts with its renderer off.
		Empty("Downloading", book.transform, 0, -4).AddComponent<MeshRenderer>().enabled = false;
		// The prefab is made after the child is added, so it includes Downloading.
		lp.BookPrefObj = Prefab(book);
		store.LoadingPagePrefab = Prefab(page);

		// CoinPage is a separate root object, not part of LoadingPage.
		GameObject coins = new GameObject("CoinPage") { tag = "CoinPage" };
		Sprite<tk2dSprite>("back", coins.transform, -17, -10, 3, 2, "back");
		string[] packs = { "StackOfCoins", "BagOfCoins", "ChestOfCoins", "PileOfCoins" };
		// The four packs sit at x -12, -4, 4 and 12, each tagged with its own name.
		for (int i = 0; i < packs.Length; i++) Sprite<tk2dSprite>(packs[i], coins.transform, -12 + 8 * i, -2, 6, 6, packs[i]);
		// The legacy GUIText uses viewport coordinates, so 0.5, 0.9 places the text near the top
		// centre of the screen.
		Empty("CoinPageText", coins.transform, 0.5f, 0.9f).AddComponent<GUIText>().tag = "CoinPageText";
		store.CoinPagePrefab = Prefab(coins);
	}

	/// <summary>
	/// The object is returned unchanged, so callers can chain on it.
	/// </summary>
	static GameObject Prefab(GameObject g) { Engine.MakePrefab(g); return g; }

	static AudioClip Clip(string name, float seconds) { return AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false, false); }

	static GameObject Empty(string name, Transform parent, float x, float y)
	{
		GameObject g = new GameObject(name);
		// The parent is set before the position, so x and y are world coordinates; SettingsON at
		// -16, -9 lands on the rock rather than offset from it.
		g.transform.parent = parent;
		g.transform.position = new Vector3(x, y, 0);
		return g;
	}

	// A sprite of the given size (world units) at x, y; a tagged one gets a collider, so taps reach it.
	static T Sprite<T>(string name, Transform parent, float x, float y, float w, float h, string tag, params string[] sprites) where T : tk2dSprite, new()
	{
		GameObject g = Empty(name, parent, x, y);
		T s = g.AddComponent<T>();
		s.size = new Vector2(w, h);
		// Without sprite names, the object's own name is the only sprite.
		s.Collection = new tk2dSpriteCollectionData(sprites.Length > 0 ? sprites : new[] { name });
		if (tag != null) { g.tag = tag; g.AddComponent<BoxCollider>(); }
		return s;
	}
}
