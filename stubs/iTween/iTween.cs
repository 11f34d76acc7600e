// Stand-in for the iTween library: each tween is a component on the tweened object that moves,
// scales, rotates, shakes or fades it over time in its Update and removes itself at the end.
using System;
using System.Collections;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Each static call adds an iTween component to the target. On its first frame after any delay, the
/// component fixes its start and end values. Each Update then moves along the eased curve, and at
/// the end the component removes itself and sends oncomplete if one was given. From-calls set the
/// object to the given values at once and tween back.
/// </summary>
public class iTween : MonoBehaviour
{
	public enum EaseType
	{
		easeInQuad, easeOutQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInOutCubic,
		easeInQuart, easeOutQuart, easeInOutQuart, easeInQuint, easeOutQuint, easeInOutQuint,
		easeInSine, easeOutSine, easeInOutSine, easeInExpo, easeOutExpo, easeInOutExpo,
		easeInCirc, easeOutCirc, easeInOutCirc, linear, spring,
		easeInBounce, easeOutBounce, easeInOutBounce, easeInBack, easeOutBack, easeInOutBack,
		easeInElastic, easeOutElastic, easeInOutElastic, punch
	}

	// kind: move, scale, rotate, shakeposition, shakescale, audio; method: to, by (from becomes to).
	string kind, method;
	Hashtable args;
	float time = 1, delay, elapsed;
	EaseType ease = EaseType.easeOutExpo;
	bool started, done, fixedEnd;
	Vector3 from, to;
	AudioSource source;

	public static Hashtable Hash(params object[] args)
	{
		Hashtable h = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2) h[args[i]] = args[i + 1];
		return h;
	}

	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, "move", "to", args); }
	public static void MoveBy(GameObject target, Hashtable args) { Launch(target, "move", "by", args); }
	public static void MoveFrom(GameObject target, Hashtable args) { Launch(target, "move", "from", args); }
	public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, "scale", "to", args); }
	public static void ScaleBy(GameObject target, Hashtable args) { Launch(target, "scale", "by", args); }
	public static void ScaleFrom(GameObject target, Hashtable args) { Launch(target, "scale", "from", args); }
	public static void RotateTo(GameObject target, Hashtable args) { Launch(target, "rotate", "to", args); }
	public static void RotateBy(GameObject target, Hashtable args) { Launch(target, "rotate", "by", args); }
	public static void RotateFrom(GameObject target, Hashtable args) { Launch(target, "rotate", "from", args); }
	public static void ShakePosition(GameObject target, Vector3 amount, float time) { Launch(target, "shakeposition", "by", Hash("amount", amount, "time", time)); }
	public static void ShakeScale(GameObject target, Hashtable args) { Launch(target, "shakescale", "by", args); }
	public static void AudioTo(GameObject target, float volume, float pitch, float time) { Launch(target, "audio", "to", Hash("volume", volume, "pitch", pitch, "time", time)); }

	public static void Stop(GameObject target, bool includeChildren)
	{
		foreach (iTween t in target.GetComponents<iTween>()) t.Dispose();
		if (includeChildren)
			foreach (Transform child in target.transform) Stop(child.gameObject, true);
	}

	static void Launch(GameObject target, string kind, string method, Hashtable raw)
	{
		Hashtable args = new Hashtable();
		foreach (DictionaryEntry e in raw) args[e.Key.ToString().ToLowerInvariant()] = e.Value;
		iTween t = target.AddComponent<iTween>();
		t.kind = kind; t.method = method; t.args = args;
		// Only time, delay, easetype, the target values and oncomplete are read here; iTween also
		// honours keys such as looptype, speed, islocal and onstart, which this class ignores.
		if (args.ContainsKey("time")) t.time = Num(args["time"]);
		if (args.ContainsKey("delay")) t.delay = Num(args["delay"]);
		if (args["easetype"] is EaseType) t.ease = (EaseType)args["easetype"];
		else if (args["easetype"] != null) t.ease = (EaseType)Enum.Parse(typeof(EaseType), args["easetype"].ToString(), true);
		if (method == "from")
		{
			// The object jumps to the given values now and tweens back to where it was.
			t.to = t.Get();
			t.Set(t.Target(t.to));
			t.method = "to"; t.fixedEnd = true;
		}
	}

	static float Num(object o) { return Convert.ToSingle(o, CultureInfo.InvariantCulture); }

	Vector3 Get()
	{
		if (kind == "rotate") return transform.eulerAngles;
		if (kind == "scale" || kind == "shakescale") return transform.localScale;
		return transform.position;
	}

	void Set(Vector3 v)
	{
		if (kind == "rotate") transform.eulerAngles = v;
		else if (kind == "scale" || kind == "shakescale") transform.localScale = v;
		else transform.position = v;
	}

	// The "to" values: a position/scale/rotation value (Vector3, Transform or GameObject), then x, y, z.
	Vector3 Target(Vector3 v)
	{
		object o = args["position"] ?? args["scale"] ?? args["rotation"];
		if (o is GameObject) o = ((GameObject)o).transform;
		if (o is Transform)
		{
			Transform tr = (Transform)o;
			v = kind == "rotate" ? tr.eulerAngles : kind == "scale" ? tr.localScale : tr.position;
		}
		else if (o is Vector3) v = (Vector3)o;
		return Components(v);
	}

	Vector3 Components(Vector3 v)
	{
		if (args.ContainsKey("x")) v.x = Num(args["x"]);
		if (args.ContainsKey("y")) v.y = Num(args["y"]);
		if (args.ContainsKey("z")) v.z = Num(args["z"]);
		return v;
	}

	// The "by" values: amount, or x, y, z over the default (0 for moves and turns, 1 for scales).
	Vector3 Amount(float fallback)
	{
		return args["amount"] is Vector3 ? (Vector3)args["amount"] : Components(new Vector3(fallback, fallback, fallback));
	}

	void Begin()
	{
		// A newer tween of the same kind takes over the object from older ones.
		foreach (iTween t in gameObject.GetComponents<iTween>())
			if (t != this && t.started && !t.done && t.kind == kind) t.Dispose();
		if (kind == "audio")
		{
			source = GetComponent<AudioSource>();
			from = new Vector3(source.volume, source.pitch, 0);
			to = new Vector3(Num(args["volume"]), Num(args["pitch"]), 0);
			return;
		}
		from = Get();
		if (fixedEnd) return;
		if (kind == "shakeposition" || kind == "shakescale") to = Amount(0);
		else if (method == "to")
		{
			to = Target(from);
			// Turns take the short way round, as iTween does.
			if (kind == "rotate") to = new Vector3(Near(from.x, to.x), Near(from.y, to.y), Near(from.z, to.z));
		}
		else if (kind == "move") to = from + transform.rotation * Amount(0);
		else if (kind == "scale") to = Vector3.Scale(from, Amount(1));
		else to = from + Amount(0) * 360;
	}

	static float Near(float a, float b) { return a + Mathf.Repeat(b - a + 180, 360) - 180; }

	void Update()
	{
		if (done) return;
		if (delay > 0) { delay -= Time.deltaTime; return; }
		if (!started) { started = true; Begin(); }
		elapsed += Time.deltaTime;
		// Ends on the frame its time is up, as a WaitForSeconds of the same length does (float sums drift).
		float p = time > 0 && elapsed < time - 1e-4f ? Mathf.Clamp01(elapsed / time) : 1;
		if (kind == "shakeposition" || kind == "shakescale")
		{
			// Random offsets within the amount, shrinking to nothing; it ends where it started.
			Vector3 a = to * (1 - p);
			Set(p < 1 ? from + new Vector3(UnityEngine.Random.Range(-a.x, a.x), UnityEngine.Random.Range(-a.y, a.y), UnityEngine.Random.Range(-a.z, a.z)) : from);
		}
		else
		{
			Vector3 v = from + (to - from) * Ease(ease, p);
			if (kind == "audio") { source.volume = v.x; source.pitch = v.y; }
			else Set(v);
		}
		if (p < 1) return;
		Dispose();
		if (args["oncomplete"] != null)
		{
			GameObject target = args["oncompletetarget"] as GameObject ?? gameObject;
			// The message goes out with no argument because oncompleteparams is never read here,
			// whereas iTween passes that value along.
			target.SendMessage(args["oncomplete"].ToString(), null, SendMessageOptions.DontRequireReceiver);
		}
	}

	void Dispose()
	{
		done = true;
		Destroy(this);
	}

	// Progress 0..1 mapped through the easing curve (Penner's equations).
	static float Ease(EaseType e, float t)
	{
		string n = e.ToString();
		if (e == EaseType.linear) return t;
		if (e == EaseType.spring) return (Mathf.Sin(t * Mathf.PI * (0.2f + 2.5f * t * t * t)) * Mathf.Pow(1f - t, 2.2f) + t) * (1f + 1.2f * (1f - t));
		if (e == EaseType.punch) return t <= 0 || t >= 1 ? 0 : Mathf.Sin(t * Mathf.PI * 6) * (1 - t);
		if (n.StartsWith("easeInOut"))
			return t < 0.5f ? EaseIn(n.Substring(9), t * 2) / 2 : 1 - EaseIn(n.Substring(9), (1 - t) * 2) / 2;
		if (n.StartsWith("easeOut")) return 1 - EaseIn(n.Substring(7), 1 - t);
		return EaseIn(n.Substring(6), t);
	}

	static float EaseIn(string curve, float t)
	{
		switch (curve)
		{
			case "Quad": return t * t;
			case "Cubic": return t * t * t;
			case "Quart": return t * t * t * t;
			case "Quint": return t * t * t * t * t;
			case "Sine": return 1 - Mathf.Cos(t * Mathf.PI / 2);
			case "Expo": return t <= 0 ? 0 : Mathf.Pow(2, 10 * (t - 1));
			case "Circ": return 1 - Mathf.Sqrt(1 - t * t);
			case "Back": return t * t * (2.70158f * t - 1.70158f);
			case "Elastic": return t <= 0 || t >= 1 ? t : -Mathf.Pow(2, 10 * (t - 1)) * Mathf.Sin((t - 1.075f) * 2 * Mathf.PI / 0.3f);
			default: // Bounce
				float u = 1 - t;
				if (u < 1 / 2.75f) return 1 - 7.5625f * u * u;
				if (u < 2 / 2.75f) { u -= 1.5f / 2.75f; return 1 - (7.5625f * u * u + 0.75f); }
				if (u < 2.5f / 2.75f) { u -= 2.25f / 2.75f; return 1 - (7.5625f * u * u + 0.9375f); }
				u -= 2.625f / 2.75f; return 1 - (7.5625f * u * u + 0.984375f);
		}
	}
}
