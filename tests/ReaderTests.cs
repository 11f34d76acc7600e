// The reader (R1-R4) and the behaviours inside a book (B1-B14): ReadingScript opens a sample book laid out in
// the data folder as the store's DownloadBundles and GetXML leave it.
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using UnityEngine;
using Xunit;

public class ReaderTests
{
	/// <summary>
	/// Pairs of a folder in the sample book and the bundle it becomes: each folder that exists is
	/// zipped to "&lt;second&gt;.unity3d" in the copied book, so a book with no Anim folder gets no
	/// SpriteAnimation bundle.
	/// </summary>
	static readonly string[][] Bundles = { new[] { "BG", "PageBackgrounds" }, new[] { "FM", "PageFrames" }, new[] { "Anim", "SpriteAnimation" }, new[] { "Sounds", "Sounds" } };

	// Opens a sample book's bundles with its own or the given XML; steps until page 1's first frame is entered.
	static ReadingScript Open(string book = "FreeBook", string xml = null, bool demo = false, bool sounds = true)
	{
		// Each call gets its own temp folder named with a GUID in "N" format (32 hex digits, no
		// hyphens), so a test that opens two books, as B7_B8 does, never meets the first book's
		// files.
		string data = Path.Combine(Path.GetTempPath(), "reader-" + Guid.NewGuid().ToString("N"));
		// src is the sample under the content's books folder; dst is a folder of the same name in
		// the new data folder, matching the FolderName set below.
		string src = Path.Combine(Harness.Content, "books", book), dst = Path.Combine(data, book);
		Directory.CreateDirectory(dst);
		foreach (string[] b in Bundles)
			if (Directory.Exists(Path.Combine(src, b[0])))
				ZipFile.CreateFromDirectory(Path.Combine(src, b[0]), Path.Combine(dst, b[1] + ".unity3d"));
		// A given xml replaces the sample's XML.xml, and null keeps it. The bundles always come
		// from the named sample, so a hand-built book still finds sprites such as elephant or
		// field.
		File.WriteAllText(Path.Combine(dst, "XML.xml"), xml ?? File.ReadAllText(Path.Combine(src, "XML.xml")));
		// These are static and outlive a test, so every Open sets all of them before the scene
		// starts instead of trusting values left by an earlier test.
		ReadingScript.FolderName = book;
		// Animated and Hassounds follow the folders that exist. Hassounds also needs the sounds
		// flag, so R3 with sounds false reads without sound although the sample has a Sounds
		// folder.
		ReadingScript.Animated = Directory.Exists(Path.Combine(src, "Anim"));
		ReadingScript.Hassounds = sounds && Directory.Exists(Path.Combine(src, "Sounds"));
		ReadingScript.Demo = demo;
		// With lastscene "end", leaving the last page loads the scene registered below, which R2
		// and R4 detect through Application.loadedLevelName.
		ReadingScript.lastscene = "end";
		Harness.Start("ReadScene", data);
		// An empty "end" scene gives a finished book a scene to load without running any other
		// code.
		Engine.RegisterScene("end", () => { });
		// A tenth of a second of play enters page 1's first frame before the test looks at
		// anything.
		Engine.Run(0.1f);
		// ReadingScript sits on the main camera, which is also where R3 looks for narration audio.
		return Camera.main.GetComponent<ReadingScript>();
	}

	/// <summary>
	/// A bool joined to a string gives "True" or "False", so Book(false, …) writes
	/// _Iscomic="False". DemoPages is always "0" in hand-built books.
	/// </summary>
	static string Book(bool comic, string pages) { return "<Book _Iscomic=\"" + comic + "\" DemoPages=\"0\">" + pages + "</Book>"; }
	/// <summary>
	/// Every hand-built page takes p1bg as its background, whatever its number n.
	/// </summary>
	static string Page(int n, string frames) { return "<Page Pagenum=\"" + n + "\" SpriteName=\"p1bg\">" + frames + "</Page>"; }
	/// <summary>
	/// pos is passed as written, for example "-10,0,0" for x, y and z. order fixes the frame's
	/// place in the page.
	/// </summary>
	static string Frame(int order, string name, string pos, string inner, bool anim = false)
	{
		return "<Frame order=\"" + order + "\" SpriteName=\"" + name + "\" _IsAnimated=\"" + anim + "\" Position=\"" + pos + "\">" + inner + "</Frame>";
	}
	/// <summary>
	/// A SubFrame has no order of its own and is nested in a Frame's inner XML, as the cloud inside
	/// the sky frame in B3.
	/// </summary>
	static string Sub(string name, string pos, string inner, bool anim = false)
	{
		return "<SubFrame SpriteName=\"" + name + "\" _IsAnimated=\"" + anim + "\" Position=\"" + pos + "\">" + inner + "</SubFrame>";
	}
	/// <summary>
	/// Params keep their order. IB("IB_Collision", "1", "-1", "lamp") gives &lt;IB
	/// IB_Name="IB_Collision"&gt;&lt;Param&gt;1&lt;/Param&gt;&lt;Param&gt;-1&lt;/Param&gt;&lt;Param&gt;lamp&lt;/Param&gt;&lt;/IB&gt;,
	/// and no params gives an empty IB element.
	/// </summary>
	static string IB(string name, params string[] ps) { return "<IB IB_Name=\"" + name + "\">" + string.Concat(ps.Select(p => "<Param>" + p + "</Param>")) + "</IB>"; }

	static GameObject G(string name) { return GameObject.Find(name); }
	static tk2dAnimatedSprite Anim(string name) { return G(name).GetComponent<tk2dAnimatedSprite>(); }
	/// <summary>
	/// The null check comes first, so an object with no AudioSource counts as not playing instead
	/// of throwing.
	/// </summary>
	static bool Plays(string name, string clip) { return G(name).audio != null && G(name).audio.isPlaying && G(name).audio.clip.name == clip; }
	static void Tap(string name) { Harness.Do("tap " + name); }
	static void Step(int n = 1) { for (int i = 0; i < n; i++) Engine.Step(); }

	/// <summary>
	/// Projects a world point onto the screen and keeps only x and y, the form Input.QueueDrag
	/// takes.
	/// </summary>
	static Vector2 Screen(float x, float y) { Vector3 s = Camera.main.WorldToScreenPoint(new Vector3(x, y, 0)); return new Vector2(s.x, s.y); }
	static void Drag(float x1, float y1, float x2, float y2)
	{
		// The loop steps frames until the queued drag is used up, then steps one more frame before
		// the caller asserts.
		Input.QueueDrag(Screen(x1, y1), Screen(x2, y2), 10);
		while (!Input.Idle) Engine.Step();
		Engine.Step();
	}

	// Moves on through the reader as IB_TogglePage does.
	static void Next(ReadingScript rs, bool page)
	{
		// The coroutine runs on the reader itself, and two steps let it get past its first yield
		// before the test goes on.
		rs.StartCoroutine(page ? rs.NextPage() : rs.NextFrame());
		Step(2);
	}

	[Fact]
	public void R1_OpenShowsPageOneWithFramesSubframesNarrationsAndBehaviours()
	{
		ReadingScript rs = Open();
		// The sample FreeBook is a comic with three pages. Its ball belongs to page 2, so it does
		// not exist yet.
		Assert.True(rs._Iscomic);
		Assert.Equal(3, rs.Pages.Count);
		Assert.Equal(9, ReadingScript.Titlesounds.Count);
		Assert.Equal(new Vector2(40, 25), G("p1bg").renderer.size);
		GameObject el = G("elephant");
		Assert.Same(el, rs.Pages[0].Frames[0].activeSprite);
		Assert.Equal(new Vector3(-10, 0, 0), el.transform.position);
		Assert.Equal(new Vector2(8, 8), el.renderer.size);
		Assert.Equal("Walk", Anim("elephant").CurrentClip.name);
		Assert.Same(el.transform, G("bubble").transform.parent);
		// The bubble is a child of the elephant at (-10,0,0) and sits at world (-6,3,-1).
		Assert.Equal(new Vector3(-6, 3, -1), G("bubble").transform.position);
		Assert.NotNull(el.GetComponent<IB_AutoAnimate>());
		Assert.NotNull(G("bubble").GetComponent<IB_Toggle>());
		Assert.NotNull(G("lamp").GetComponent<IB_OnOff>());
		Assert.Null(G("ball"));
	}

	[Fact]
	public void R2_B11_TogglePageTurnsFramesThenPagesAndTheLastReturns()
	{
		ReadingScript rs = Open();
		// On frame 1 the lamp does not react to a tap. Once next1 has moved to frame 2, the same
		// tap plays its On clip.
		Tap("lamp");
		Assert.False(Anim("lamp").Playing);
		Tap("next1");
		Assert.False(Anim("elephant").Playing);
		Tap("lamp");
		Assert.True(Anim("lamp").IsPlaying("On"));
		// next2 turns the page: page 1's elephant is destroyed, and Page2 and its ball are made.
		Tap("next2");
		Assert.Null(G("elephant"));
		Assert.NotNull(G("Page2"));
		Assert.NotNull(G("ball"));
		Next(rs, true);
		Next(rs, false);
		// After one more page and one more frame the book is still open. next5 then ends it and
		// loads lastscene.
		Assert.Equal("ReadScene", Application.loadedLevelName);
		Tap("next5");
		Assert.Equal("end", Application.loadedLevelName);
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void R3_NarrationsShowAndPlayInOrder(bool sounds)
	{
		// The narrations are listed in reverse, so only the order attribute can make caption1 come
		// first.
		string narr = "<Narration order=\"2\" SpriteName=\"caption2\" Position=\"0,-8,-1\" NarrationClipName=\"narr2\"/>"
			+ "<Narration order=\"1\" SpriteName=\"caption1\" Position=\"0,8,-1\" NarrationClipName=\"narr1\"/>";
		Open(xml: Book(false, Page(1, Frame(1, "field", "0,0,0", narr))), sounds: sounds);
		// With sounds, caption2 stays hidden until narr1 has played, within the half second run
		// below. Without sounds, both captions show at once.
		Assert.True(G("caption1").renderer.enabled);
		Assert.Equal(!sounds, G("caption2").renderer.enabled);
		Assert.Equal(sounds, Plays("Main Camera", "narr1"));
		Engine.Run(0.5f);
		Assert.True(G("caption2").renderer.enabled);
		Assert.Equal(sounds, Plays("Main Camera", "narr2"));
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void R4_DemoEndsAfterItsPages(bool demo)
	{
		// DemoBook is read in page mode and turns with IB_TogglePage. Step(3) lets each turn
		// finish before the next tap.
		ReadingScript rs = Open("DemoBook", demo: demo);
		Assert.False(rs._Iscomic);
		Assert.NotNull(G("turn1").GetComponent<IB_TogglePage>());
		Tap("turn1");
		Assert.NotNull(G("kite2"));
		Step(3);
		Tap("turn2");
		// In demo mode, turn2 on page 2 ends the book. Otherwise it goes on to page 3, and turn3
		// ends it there.
		Assert.Equal(demo ? "end" : "ReadScene", Application.loadedLevelName);
		if (demo) return;
		Assert.NotNull(G("kite3"));
		Step(3);
		Tap("turn3");
		Assert.Equal("end", Application.loadedLevelName);
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void ComicModeStartsOneFrameAtATimePageModeAllAtOnce(bool comic)
	{
		Open(xml: Book(comic, Page(1, Frame(1, "elephant", "-10,0,0", IB("IB_AutoAnimate"), true)
			+ Frame(2, "cloud", "10,0,0", IB("IB_AutoAnimate"), true))));
		Assert.True(Anim("elephant").Playing);
		Assert.Equal(!comic, Anim("cloud").Playing);
		// IB_AutoAnimate with no params gives the object no AudioSource.
		Assert.Null(G("elephant").audio);
	}

	[Fact]
	public void B1_AutoAnimatePlaysLoopedWithSoundAndStopsWhenTheFrameIsLeft()
	{
		ReadingScript rs = Open();
		Assert.True(Anim("elephant").IsPlaying("Walk"));
		// The Walk clip is expected to loop, and so is the step sound. Both stop once the frame is
		// left.
		Assert.Equal(tk2dSpriteAnimationClip.WrapMode.Loop, Anim("elephant").CurrentClip.wrapMode);
		Assert.True(Plays("elephant", "step") && G("elephant").audio.loop);
		Next(rs, false);
		Assert.False(Anim("elephant").Playing);
		Assert.False(G("elephant").audio.isPlaying);
	}

	[Fact]
	public void B2_B4_DraggingTheBallOntoTheGoalTurnsTheFrame()
	{
		ReadingScript rs = Open();
		Next(rs, true);
		Assert.True(Plays("Main Camera", "narr2"));
		Assert.False(G("chalk").renderer.enabled);
		// Dragging the ball from its start at (-16,-3) onto the goal at (-4,-3) plays cheer and
		// returns the ball to its start. The chalk being shown means the next frame was entered.
		Drag(-16, -3, -4, -3);
		Assert.True(Plays("goal", "cheer"));
		Assert.Equal(new Vector3(-16, -3, -1), G("ball").transform.position);
		Assert.True(G("chalk").renderer.enabled);
	}

	[Theory]
	[InlineData(1, true, false)]
	[InlineData(2, false, true)]
	[InlineData(3, true, true)]
	public void B2_CollisionCodesPlayAndStopAnimations(int code, bool own, bool partner)
	{
		// Params are the code, its negative and the partner's name. Code 1 animates the elephant,
		// 2 the lamp and 3 both, and each stops when the lamp moves away.
		Open(xml: Book(false, Page(1, Frame(1, "elephant", "-10,0,0", IB("IB_Collision", "" + code, "" + -code, "lamp"), true)
			+ Frame(2, "lamp", "10,0,0", "", true))));
		Assert.Null(G("elephant").audio);
		// Moving the lamp to x -9 puts it against the elephant at -10.
		G("lamp").transform.position = new Vector3(-9, 0, 0);
		Step();
		Assert.Equal(own, Anim("elephant").Playing);
		Assert.Equal(partner, Anim("lamp").Playing);
		G("lamp").transform.position = new Vector3(10, 0, 0);
		Step();
		Assert.False(Anim("elephant").Playing || Anim("lamp").Playing);
	}

	[Fact]
	public void B2_Code4InPageModeTurnsThePage()
	{
		// The fourth param, cheer, is what gives the goal an AudioSource. Code 4 in a page-mode
		// book turns to page 2 when the ball touches the goal.
		Open(xml: Book(false, Page(1, Frame(1, "goal", "-10,0,0", IB("IB_Collision", "4", "0", "ball", "cheer")) + Frame(2, "ball", "10,0,0", ""))
			+ Page(2, Frame(1, "sky", "0,0,0", ""))));
		Assert.NotNull(G("goal").audio);
		G("ball").transform.position = new Vector3(-10, 0, 0);
		Step(2);
		Assert.NotNull(G("sky"));
		Assert.Null(G("goal"));
	}

	[Fact]
	public void B3_DelayAddsTheBehaviourAfterItsTime_AndRemovesItWhenTheFrameIsLeft()
	{
		ReadingScript rs = Open(xml: Book(true, Page(1, Frame(1, "sky", "0,0,0", Sub("cloud", "3,4,-1", IB("IB_Delay", "1", "IB_AutoAnimate"), true))
			+ Frame(2, "field", "8,0,0", ""))));
		Assert.Null(G("cloud").GetComponent<IB_AutoAnimate>());
		// The delay param is 1 second, so 1.1 s is past it.
		Engine.Run(1.1f);
		Assert.NotNull(G("cloud").GetComponent<IB_AutoAnimate>());
		Assert.True(Anim("cloud").IsPlaying("Drift"));
		Next(rs, false);
		Assert.False(Anim("cloud").Playing);
		// Leaving the frame stops the clip at once. The added IB_AutoAnimate is gone within 0.6 s.
		Engine.Run(0.6f);
		Assert.Null(G("cloud").GetComponent<IB_AutoAnimate>());
	}

	[Fact]
	public void B4_LocomotionDragsAndSnapsBackWithSound()
	{
		ReadingScript rs = Open();
		Next(rs, true);
		Drag(-16, -3, -10, 5);
		// While held at y 5 the ball is above 4 and plays boing. Within 1.6 s it is back at its
		// start.
		Assert.True(G("ball").transform.position.y > 4);
		Assert.True(Plays("ball", "boing"));
		Engine.Run(1.6f);
		Assert.Equal(new Vector3(-16, -3, -1), G("ball").transform.position);
	}

	[Fact]
	public void B4_SnapModes()
	{
		Open(xml: Book(true, Page(1, Frame(1, "field", "0,0,0",
			Sub("ball", "-15,-8,-1", IB("IB_Locomotion", "1"))
			+ Sub("bird", "5,-8,-1", IB("IB_Locomotion", "4", "true", "boing", "5", "5", "-1"), true)))));
		Drag(-15, -8, -15, 0);
		Drag(5, -8, 6, 0);
		Assert.Equal(Quaternion.Euler(0, 180, 0), G("bird").transform.rotation);
		Assert.True(Anim("bird").IsPlaying("Fly") && Plays("bird", "boing"));
		Engine.Run(2);
		Assert.Equal(new Vector3(-15, 0, -1), G("ball").transform.position);
		Assert.Equal(new Vector3(5, 5, -1), G("bird").transform.position);
		Assert.Equal(Quaternion.identity, G("bird").transform.rotation);
		Assert.False(Anim("bird").Playing);
	}

	[Fact]
	public void B5_MotionComicsTweensOnTapAndResetsWhenLeft()
	{
		ReadingScript rs = Open();
		Next(rs, true);
		Next(rs, true);
		// Two page turns reach page 3, where the rocket is. A second tap leaves it at (-10,2,0),
		// and next4 puts it at (-10,-4,0) when its frame is left.
		Tap("rocket");
		Assert.True(Anim("rocket").IsPlaying("Launch") && Plays("rocket", "whoosh"));
		Engine.Run(1.2f);
		Assert.Equal(new Vector3(-10, 2, 0), G("rocket").transform.position);
		Tap("rocket");
		Engine.Run(1.2f);
		Assert.Equal(new Vector3(-10, 2, 0), G("rocket").transform.position);
		Tap("next4");
		Assert.Equal(new Vector3(-10, -4, 0), G("rocket").transform.position);
	}

	[Fact]
	public void B6_MotionComicsConditionalPlaysWhenTheFrameIsEntered()
	{
		ReadingScript rs = Open();
		Assert.True(Anim("bird").IsPlaying("Fly"));
		Engine.Run(1.1f);
		// After 1.1 s the bird has flown to (-13,5,-1). Leaving its frame sets it to (-16,5,-1).
		Assert.Equal(new Vector3(-13, 5, -1), G("bird").transform.position);
		// Gone behind its frame and back, it plays again from where it started.
		G("bird").transform.position = new Vector3(-13, 5, 1);
		Step(2);
		G("bird").transform.position = new Vector3(-13, 5, -1);
		Engine.Run(1.1f);
		Assert.Equal(new Vector3(-13, 5, -1), G("bird").transform.position);
		Next(rs, false);
		Assert.Equal(new Vector3(-16, 5, -1), G("bird").transform.position);
	}

	[Fact]
	public void B7_B8_OnOffSwitchesClipsAndShowHiddenMovesTheHiddenObject()
	{
		ReadingScript rs = Open();
		Next(rs, false);
		Tap("lamp");
		Assert.True(Anim("lamp").IsPlaying("On") && Plays("lamp", "click"));
		Tap("lamp");
		Assert.True(Anim("lamp").IsPlaying("Off"));
		Tap("box");
		// The first tap moves the star to (12,6,-1) and plays pop. The second moves it to
		// (8,-38,-1).
		Assert.Equal(new Vector3(12, 6, -1), G("star").transform.position);
		Assert.True(Plays("box", "pop"));
		Tap("box");
		Assert.Equal(new Vector3(8, -38, -1), G("star").transform.position);

		// An animated box whose hidden object is made after the box's Start.
		Open(xml: Book(true, Page(1, Frame(1, "field", "0,0,0", Sub("bird", "5,-8,-1", IB("IB_ShowHidden", "moon", "12", "6", "-1", "true"), true)))));
		// The moon is made only after Open has returned, so the bird's behaviour finds it only
		// when tapped. Because the bird is animated, the move is checked after 1.1 s.
		new GameObject("moon").transform.position = new Vector3(3, 3, -1);
		Tap("bird");
		Engine.Run(1.1f);
		Assert.Equal(new Vector3(12, 6, -1), G("moon").transform.position);
		Tap("bird");
		Assert.Equal(new Vector3(3, 3, -1), G("moon").transform.position);
	}

	[Fact]
	public void B9_SwipeRightMovesTheSunAndAnimatesTheCloud()
	{
		ReadingScript rs = Open();
		Next(rs, true);
		Next(rs, true);
		Next(rs, false);
		// A leftward swipe sets the sun to (3,5,-1). A rightward one sets it to (12,8,-1), drifts
		// the cloud and plays whoosh from the sun.
		Drag(5, -10, -15, -10);
		Assert.Equal(new Vector3(3, 5, -1), G("sun").transform.position);
		Drag(-15, -10, 5, -10);
		Assert.Equal(new Vector3(12, 8, -1), G("sun").transform.position);
		Assert.True(Anim("cloud").IsPlaying("Drift") && Plays("sun", "whoosh"));
	}

	[Fact]
	public void B10_B14_ToggleSwitchesItsClipAndThePulseStopsOnTouch()
	{
		Open();
		tk2dSprite s = G("bubble").GetComponent<tk2dSprite>();
		Engine.Run(0.4f);
		// After 0.4 s the pulse has tinted the bubble away from white. A tap sets it back to
		// white, and it stays white after the next 0.4 s.
		Assert.NotEqual(Color.white, s.color);
		Tap("bubble");
		Assert.True(Anim("bubble").IsPlaying("Pop") && Plays("bubble", "pop"));
		Assert.Equal(Color.white, s.color);
		Tap("bubble");
		Assert.False(Anim("bubble").Playing);
		Engine.Run(0.4f);
		Assert.Equal(Color.white, s.color);
	}

	[Fact]
	public void B12_B13_ToggleSoundLoopsAndWriteableDrawsATrail()
	{
		ReadingScript rs = Open();
		Next(rs, true);
		Next(rs, false);
		Tap("radio");
		Assert.True(Plays("radio", "music") && G("radio").audio.loop);
		Tap("radio");
		Assert.False(G("radio").audio.isPlaying);
		Assert.True(G("chalk").renderer.enabled);
		Drag(5, 0, 11, 4);
		TrailRenderer trail = G("trailmaker").GetComponent<TrailRenderer>();
		// The drag from (5,0) to (11,4) leaves more than five trail points. Sending Interact with
		// 0 to the chalk hides it, and within two steps fewer than three points remain.
		Assert.True(trail.Points.Count > 5 && trail.enabled);
		G("chalk").SendMessage("Interact", 0);
		Step(2);
		Assert.False(G("chalk").renderer.enabled);
		Assert.True(G("trailmaker").GetComponent<TrailRenderer>().Points.Count < 3);
	}
}
