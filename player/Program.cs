// The player: registers the scenes the code loads, runs the frame loop in real time and takes typed commands
// (see README, "The player"). Scenes hold only the objects the scripts find or use.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>
/// The command player: each line from standard input runs one command through Run.
/// </summary>
public static class Player
{
	public static void RegisterScenes()
	{
		Engine.RegisterScene("store", StoreScene.Build);
		Engine.RegisterScene("ReadScene", ReadScene.Build);
		Engine.RegisterScene("example", ExampleScene.Build);
	}

	public static int Main(string[] args)
	{
		// Both the current and the default thread culture become invariant, so numbers are printed
		// with a dot on any machine.
		CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		Engine.RealTime = true;
		RegisterScenes();
		// The first argument names the first scene to load; without one, the store scene loads.
		Engine.LoadNow(args.Length > 0 ? args[0] : "store");
		Engine.Step();
		string line;
		// The loop ends at end of input, at Engine.Quit, or when Run returns false; a failing
		// command prints its error and the loop reads the next line.
		while (!Engine.Quit && (line = Console.ReadLine()) != null)
		{
			try { if (!Run(line.Trim())) break; }
			catch (Exception e) { Console.WriteLine("error: " + e.Message); }
		}
		return 0;
	}

	/// <summary>
	/// Bad text throws FormatException, and a missing argument throws an index error; Main prints
	/// either one as an error.
	/// </summary>
	static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }
	// Typed coordinates are GUI coordinates (origin top-left, as `gui` prints); touches run from bottom-left.
	static Vector2 Screen(string x, string y) { return new Vector2(F(x), UnityEngine.Screen.height - F(y)); }

	/// <summary>
	/// Run returns false for quit or once Engine.Quit is set; an empty line, or a tap on a name not
	/// found, returns without the ok line.
	/// </summary>
	public static bool Run(string line)
	{
		string[] a = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		if (a.Length == 0) return true;
		switch (a[0])
		{
			case "tap":
				// Only exactly two arguments with a numeric first one count as coordinates; "tap
				// 5" looks for an object named 5.
				if (a.Length == 3 && float.TryParse(a[1], NumberStyles.Float, CultureInfo.InvariantCulture, out _)) Input.QueueTap(Screen(a[1], a[2]));
				else
				{
					// Split has already dropped empty entries, so several spaces inside a typed
					// name collapse to one: "tap Main Camera" finds "Main Camera".
					GameObject g = GameObject.Find(string.Join(" ", a.Skip(1)));
					if (g == null) { Console.WriteLine("no active object named " + string.Join(" ", a.Skip(1))); return true; }
					// The object's world position is projected through Camera.main, so the tap
					// lands where the object appears on screen.
					Input.QueueTap(Camera.main.WorldToScreenPoint(g.transform.position));
				}
				Settle();
				break;
			case "drag":
				// Without a step count, a drag takes 10 steps.
				Input.QueueDrag(Screen(a[1], a[2]), Screen(a[3], a[4]), a.Length > 5 ? int.Parse(a[5]) : 10);
				Settle();
				break;
			// The text comes from the line itself, so the spaces inside it are kept.
			case "type": GUI.QueueText(line.Substring(4).Trim()); Engine.Step(); break;
			case "wait": Engine.Run(F(a[1])); break;
			case "network":
				// Any word other than wifi or carrier, for example none, gives NotReachable.
				Application.internetReachability = a[1] == "wifi" ? NetworkReachability.ReachableViaLocalAreaNetwork
					: a[1] == "carrier" ? NetworkReachability.ReachableViaCarrierDataNetwork : NetworkReachability.NotReachable;
				break;
			case "send":
				GameObject target = GameObject.Find(a[1]);
				if (target == null) Console.WriteLine("no active object named " + a[1]);
				else { target.SendMessage(a[2], a.Length > 3 ? a[3] : null); Engine.Step(); }
				break;
			case "gui":
				foreach (GUI.Item i in GUI.LastFrame) Console.WriteLine(i.Kind + " " + i.Rect + " " + i.Content);
				break;
			case "scene": Console.Write(Describe()); break;
			case "quit": return false;
			default: Console.WriteLine("commands: tap X Y | tap NAME | drag X1 Y1 X2 Y2 [STEPS] | type TEXT | wait S | network wifi|carrier|none | send OBJECT METHOD [ARG] | gui | scene | quit"); break;
		}
		Console.WriteLine("ok " + Application.loadedLevelName + " t=" + Time.time.ToString("F1"));
		return !Engine.Quit;
	}

	/// <summary>
	/// Frames are stepped until the queued input is used up, and then one further frame runs before
	/// the ok line.
	/// </summary>
	static void Settle()
	{
		while (!Input.Idle) Engine.Step();
		Engine.Step();
	}

	public static string Describe()
	{
		System.Text.StringBuilder sb = new System.Text.StringBuilder();
		// The walk starts only from root objects and reaches children through recursion.
		foreach (GameObject g in Engine.SceneObjects.Where(o => o.transform.parent == null).ToList()) Describe(g, "", sb);
		return sb.ToString();
	}

	static void Describe(GameObject g, string indent, System.Text.StringBuilder sb)
	{
		// Returning here hides the inactive object and its whole subtree.
		if (!g.activeSelf) return;
		sb.Append(indent + g.name + " [" + g.tag + "] " + g.transform.position);
		tk2dAnimatedSprite anim = g.GetComponent<tk2dAnimatedSprite>();
		tk2dSprite sprite = g.GetComponent<tk2dSprite>();
		// tk2dAnimatedSprite is a tk2dSprite, so an animated object also has sprite set; its
		// sprite name is printed only when no clip is current.
		if (anim != null && anim.CurrentClip != null) sb.Append(" clip=" + anim.CurrentClip.name + (anim.Playing ? " playing" : " stopped"));
		else if (sprite != null) sb.Append(" sprite=" + sprite.CurrentSpriteName);
		if (g.renderer != null) sb.Append(g.renderer.enabled ? " renderer=on" : " renderer=off");
		if (g.renderer != null && g.renderer.sharedMaterial != null && g.renderer.sharedMaterial.color != Color.white) sb.Append(" color=" + g.renderer.sharedMaterial.color);
		foreach (AudioSource a in g.GetComponents<AudioSource>()) if (a.isPlaying) sb.Append(" audio=" + a.clip.name);
		if (g.camera != null) sb.Append(" background=" + g.camera.backgroundColor);
		GUIText text = g.GetComponent<GUIText>();
		if (text != null) sb.Append(" text=\"" + text.text + "\"");
		// tk2d component names are left out of the list, for example "{StoreLoader}" on the
		// store's camera.
		string behaviours = string.Join(",", g.GetComponents<MonoBehaviour>().Select(c => c.GetType().Name).Where(n => !n.StartsWith("tk2d")));
		if (behaviours.Length > 0) sb.Append(" {" + behaviours + "}");
		sb.AppendLine();
		// Each level of children is indented by two more spaces.
		foreach (Transform c in g.transform) Describe(c.gameObject, indent + "  ", sb);
	}
}
