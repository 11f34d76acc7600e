/*
 * Reads one book from persistentDataPath/FolderName/XML.xml into Page, Frame, SubFrame and
 * Narration lists sorted by their numbers, then fills name-keyed tables of textures, clips and
 * animation texts from the bundles beside it. ShowPage builds one root object per page with its
 * background, frames, subframes and hidden narration sprites, and adds each listed behaviour. A
 * comic then enters the first frame: NextFrame sends Interact 0 to the current frame's subtree and
 * Interact 1 to the next, and moves to NextPage after the last frame. A book that is not a comic
 * plays all of the page's narrations in one sequence. The static fields must be set before the
 * scene loads, because Start reads them.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

/// <summary>
/// The reading machine on ReadScene's Main Camera: reads the book in FolderName (XML.xml and the
/// bundles saved beside it), shows its pages and frames, and attaches each interactive behaviour.
/// </summary>
public class ReadingScript : MonoBehaviour
{
	/// <summary>
	/// The scene that NextPage loads after the last page, or after the last demo page.
	/// </summary>
	public static string lastscene;
	/// <summary>
	/// Start reads these four statics once: the folder under persistentDataPath, and whether to
	/// load the animation bundle, whether to load the sound bundle and whether to cap the page
	/// count.
	/// </summary>
	public static string FolderName;
	public static bool Animated;
	public static bool Hassounds;
	public static bool Demo;
	/// <summary>
	/// This table is static, and each Start clears it before loading the sound bundle, so it holds
	/// only the current book's clips, keyed by asset name.
	/// </summary>
	public static Dictionary<string, AudioClip> Titlesounds = new Dictionary<string, AudioClip>();

	public bool _Iscomic;
	public List<Page> Pages = new List<Page>();
	int DemoPages;
	/// <summary>
	/// The value is -1 until ShowPage has run, so NextFrame and NextPage need the first page shown
	/// before they are called.
	/// </summary>
	int pageIndex = -1;
	int frameIndex;
	GameObject pageRoot;
	/// <summary>
	/// A later bundle overwrites any earlier asset with the same name.
	/// </summary>
	Dictionary<string, Texture2D> textures = new Dictionary<string, Texture2D>();
	Dictionary<string, TextAsset> animations = new Dictionary<string, TextAsset>();

	void Start()
	{
		string folder = Application.persistentDataPath + "/" + FolderName + "/";
		XmlDocument doc = new XmlDocument();
		doc.Load(folder + "XML.xml");
		XmlElement book = doc.DocumentElement;
		// A missing attribute gives false from Bool and 0 from Int, so DemoPages 0 means the book
		// has no cap.
		_Iscomic = Bool(book, "_Iscomic");
		DemoPages = Int(book, "DemoPages");
		foreach (XmlElement p in book.SelectNodes("Page"))
			Pages.Add(ReadPage(p));
		// ShowPage and pageIndex count positions in this sorted list, not Pagenum values; for
		// example, pages numbered 5, 1, 3 are shown as 1, 3, 5.
		Pages.Sort((a, b) => a.Pagenum.CompareTo(b.Pagenum));

		LoadBundle(folder + "PageBackgrounds.unity3d");
		LoadBundle(folder + "PageFrames.unity3d");
		if (Animated)
			LoadBundle(folder + "SpriteAnimation.unity3d");
		// The table is cleared even when there is no sound bundle, so the previous book's clips
		// never play.
		Titlesounds.Clear();
		if (Hassounds)
			LoadBundle(folder + "Sounds.unity3d");
		// An XML file with no Page elements makes Pages[0] throw inside ShowPage.
		StartCoroutine(ShowPage(0));
	}

	void LoadBundle(string path)
	{
		AssetBundle bundle = AssetBundle.CreateFromFile(path);
		// A missing bundle is only logged; sprites whose textures it held keep their default size
		// and material.
		if (bundle == null)
		{
			Debug.LogError("ReadingScript: no bundle " + path);
			return;
		}
		foreach (UnityEngine.Object o in bundle.LoadAll())
		{
			// Objects of any other type are dropped.
			if (o is Texture2D) textures[o.name] = (Texture2D)o;
			else if (o is AudioClip) Titlesounds[o.name] = (AudioClip)o;
			else if (o is TextAsset) animations[o.name] = (TextAsset)o;
		}
		// Passing false releases the bundle but keeps the loaded objects that the three tables
		// refer to.
		bundle.Unload(false);
	}

	#region XML
	static bool Bool(XmlElement e, string name)
	{
		// The comparison ignores case: "True" and "TRUE" count, and any other text, or none, is
		// false.
		return e.GetAttribute(name).ToLowerInvariant() == "true";
	}

	static int Int(XmlElement e, string name)
	{
		int v;
		// If parsing fails, v keeps 0, which is the result.
		int.TryParse(e.GetAttribute(name), NumberStyles.Integer, CultureInfo.InvariantCulture, out v);
		return v;
	}

	static Vector3 Vec(XmlElement e)
	{
		// The appended zeros guarantee at least three fields: "3,4" becomes 3,4,0 and a missing
		// attribute gives 0,0,0, because its first field is empty.
		string[] v = (e.GetAttribute("Position") + ",0,0,0").Split(',');
		return new Vector3(Num(v[0]), Num(v[1]), Num(v[2]));
	}

	static float Num(string s)
	{
		// A blank field counts as 0; other bad text throws FormatException.
		return s.Trim() == "" ? 0 : float.Parse(s, CultureInfo.InvariantCulture);
	}

	Page ReadPage(XmlElement e)
	{
		Page page = new Page();
		page.Pagenum = Int(e, "Pagenum");
		page.SpriteName = e.GetAttribute("SpriteName");
		page.SpriteColName = e.GetAttribute("SpriteColName");
		foreach (XmlElement f in e.SelectNodes("Frame"))
		{
			Frame frame = new Frame();
			frame.Page = page.Pagenum;
			frame.order = Int(f, "order");
			frame.SpriteName = f.GetAttribute("SpriteName");
			frame.SpriteColName = f.GetAttribute("SpriteColName");
			frame._IsAnimated = Bool(f, "_IsAnimated");
			frame.Position = Vec(f);
			foreach (XmlElement n in f.SelectNodes("Narration"))
			{
				Narration narration = new Narration();
				narration.order = Int(n, "order");
				narration.SpriteName = n.GetAttribute("SpriteName");
				narration.SpriteColName = n.GetAttribute("SpriteColName");
				narration.Position = Vec(n);
				narration.NarrationClipName = n.GetAttribute("NarrationClipName");
				frame.Narrations.Add(narration);
			}
			// Narrations play in this order, whatever their order in the XML.
			frame.Narrations.Sort((a, b) => a.order.CompareTo(b.order));
			foreach (XmlElement s in f.SelectNodes("SubFrame"))
			{
				SubFrame sub = new SubFrame();
				sub.SpriteName = s.GetAttribute("SpriteName");
				sub.SpriteColName = s.GetAttribute("SpriteColName");
				sub._IsAnimated = Bool(s, "_IsAnimated");
				sub.Position = Vec(s);
				sub.InteractiveBehaviors = ReadIBs(s);
				sub._HasInteractive = sub.InteractiveBehaviors.Count > 0;
				frame.SubFrames.Add(sub);
			}
			frame.InteractiveBehaviors = ReadIBs(f);
			frame._HasNarrations = frame.Narrations.Count > 0;
			frame._HasSubframes = frame.SubFrames.Count > 0;
			frame._HasInteractive = frame.InteractiveBehaviors.Count > 0;
			page.Frames.Add(frame);
		}
		// frameIndex counts positions in this sorted list.
		page.Frames.Sort((a, b) => a.order.CompareTo(b.order));
		return page;
	}

	List<IB> ReadIBs(XmlElement e)
	{
		List<IB> list = new List<IB>();
		foreach (XmlElement i in e.SelectNodes("IB"))
		{
			IB ib = new IB();
			ib.IB_Name = i.GetAttribute("IB_Name");
			foreach (XmlElement p in i.SelectNodes("Param"))
				ib.IB_Parameters.Add(p.InnerText);
			list.Add(ib);
		}
		return list;
	}
	#endregion

	#region Showing
	GameObject MakeSprite(string spriteName, bool animated, Vector3 position, Transform parent)
	{
		GameObject go = new GameObject(spriteName);
		go.transform.parent = parent;
		go.transform.localPosition = position;
		// Only an animated sprite can take clips, at 622.
		tk2dSprite sprite = animated ? go.AddComponent<tk2dAnimatedSprite>() : go.AddComponent<tk2dSprite>();
		sprite.Collection = new tk2dSpriteCollectionData(spriteName);
		sprite.spriteId = 0;
		Texture2D texture;
		if (textures.TryGetValue(spriteName, out texture))
		{
			// Sprites are drawn at 32 pixels per world unit.
			sprite.size = new Vector2(texture.width / 32f, texture.height / 32f);
			// renderer.material gives this object its own material instance, so sprites do not
			// share a texture.
			go.renderer.material.mainTexture = texture;
		}
		TextAsset clips;
		if (animated && animations.TryGetValue(spriteName, out clips))
			((tk2dAnimatedSprite)sprite).anim = new tk2dSpriteAnimation(ReadClips(clips.text));
		return go;
	}

	// One clip a line: name frames fps wrapmode, e.g. "Walk 8 12 Loop".
	static tk2dSpriteAnimationClip[] ReadClips(string text)
	{
		List<tk2dSpriteAnimationClip> clips = new List<tk2dSpriteAnimationClip>();
		foreach (string line in text.Split('\n'))
		{
			string[] v = line.Trim().Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
			// Blank lines and lines of fewer than four fields are skipped; Trim also strips a
			// trailing carriage return.
			if (v.Length < 4) continue;
			// A non-integer frame count, or a wrap mode name that is not defined, throws; the name
			// is matched case-insensitively.
			clips.Add(new tk2dSpriteAnimationClip(v[0], int.Parse(v[1], CultureInfo.InvariantCulture), Num(v[2]),
				(tk2dSpriteAnimationClip.WrapMode)Enum.Parse(typeof(tk2dSpriteAnimationClip.WrapMode), v[3], true)));
		}
		return clips.ToArray();
	}

	void AddBehaviours(GameObject go, List<IB> behaviours)
	{
		foreach (IB ib in behaviours)
		{
			// As IB_Delay does: the parameters are in place before the behaviour's Start reads them.
			IB_Base b = (IB_Base)go.AddComponent(ib.IB_Name);
			b.SetParameters(ib.IB_Parameters);
		}
	}

	IEnumerator ShowPage(int index)
	{
		// Stopping by name works because PlayNarrations is only ever started by name.
		StopCoroutine("PlayNarrations");
		audio.Stop();
		if (pageRoot != null)
			DestroyImmediate(pageRoot);
		pageIndex = index;
		frameIndex = 0;
		Page page = Pages[index];
		pageRoot = new GameObject("Page" + page.Pagenum);
		// The background sits at z 10, farther from the camera than frames that keep the default z
		// of 0.
		MakeSprite(page.SpriteName, false, new Vector3(0, 0, 10), pageRoot.transform);
		foreach (Frame f in page.Frames)
		{
			// The frame keeps its object so that Interact can reach it after the page is built.
			f.activeSprite = MakeSprite(f.SpriteName, f._IsAnimated, f.Position, pageRoot.transform);
			foreach (SubFrame s in f.SubFrames)
				AddBehaviours(MakeSprite(s.SpriteName, s._IsAnimated, s.Position, f.activeSprite.transform), s.InteractiveBehaviors);
			foreach (Narration n in f.Narrations)
				MakeSprite(n.SpriteName, false, n.Position, f.activeSprite.transform).renderer.enabled = false;
			AddBehaviours(f.activeSprite, f.InteractiveBehaviors);
		}
		// The next frame, once the new behaviours' Start has run.
		yield return null;
		// Example: frames A and B with narrations a1, a2 and b1; a comic enters only A, while a
		// book that is not a comic plays a1, a2 and b1 in that order.
		if (_Iscomic)
		{
			if (page.Frames.Count > 0)
				EnterFrame(page.Frames[0]);
		}
		else
		{
			List<Narration> all = new List<Narration>();
			foreach (Frame f in page.Frames)
				all.AddRange(f.Narrations);
			// The list is started by name, so ShowPage and NextFrame can stop it.
			StartCoroutine("PlayNarrations", all);
		}
	}

	void Interact(Frame frame, int state)
	{
		if (frame.activeSprite != null)
			Send(frame.activeSprite.transform, state);
	}

	// The frame's object and its subframes.
	void Send(Transform t, int state)
	{
		// The message also reaches subframes and narration sprites, since they are children of the
		// frame object; objects without an Interact method are skipped.
		t.gameObject.SendMessage("Interact", state, SendMessageOptions.DontRequireReceiver);
		foreach (Transform child in t)
			Send(child, state);
	}

	void EnterFrame(Frame frame)
	{
		Interact(frame, 1);
		StartCoroutine("PlayNarrations", frame.Narrations);
	}

	IEnumerator PlayNarrations(List<Narration> narrations)
	{
		foreach (Narration n in narrations)
		{
			// The lookup searches the whole scene for the first active object with that name, and
			// a hidden renderer does not stop it being found.
			GameObject go = GameObject.Find(n.SpriteName);
			if (go != null)
				go.renderer.enabled = true;
			AudioClip clip;
			// Without sound, or without a clip of that name, the next narration shows in the same
			// frame without any wait.
			if (Hassounds && Titlesounds.TryGetValue(n.NarrationClipName, out clip))
			{
				audio.clip = clip;
				audio.Play();
				// The wait polls once per frame until the clip ends; audio.Stop elsewhere ends it
				// early.
				while (audio.isPlaying)
					yield return null;
			}
		}
	}
	#endregion

	public IEnumerator NextFrame()
	{
		Page page = Pages[pageIndex];
		StopCoroutine("PlayNarrations");
		audio.Stop();
		// The guard matters when frameIndex has already passed the last frame.
		if (frameIndex < page.Frames.Count)
			Interact(page.Frames[frameIndex], 0);
		frameIndex++;
		// With three frames, the first two calls enter frames 1 and 2, and the third call raises
		// frameIndex to 3 and moves to the next page.
		if (frameIndex >= page.Frames.Count)
			yield return StartCoroutine(NextPage());
		else
			EnterFrame(page.Frames[frameIndex]);
	}

	public IEnumerator NextPage()
	{
		int last = Pages.Count;
		// With 10 pages and DemoPages 4, pages at indexes 0 to 3 are shown, and NextPage from
		// index 3 loads lastscene.
		if (Demo && DemoPages > 0)
			last = Math.Min(last, DemoPages);
		if (pageIndex + 1 >= last)
		{
			Application.LoadLevel(lastscene);
			yield break;
		}
		// Waiting on ShowPage includes its one-frame wait, so a caller that yields on NextFrame
		// resumes after the new page has entered its first frame.
		yield return StartCoroutine(ShowPage(pageIndex + 1));
	}
}
