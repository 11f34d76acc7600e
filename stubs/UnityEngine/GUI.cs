// Part of the engine stand-in: the immediate-mode GUI (one pass a frame, draw list kept for the host).
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
	public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }

	public class Font : Object { }

	public class GUIContent
	{
		public string text;
		public GUIContent(string text) { this.text = text; }
	}

	public class GUIStyle
	{
		public static GUIStyle none { get { return new GUIStyle(); } }
		public int fontSize;
		public Font font;
		public TextAnchor alignment;
		public bool wordWrap, stretchWidth, stretchHeight;
		public float fixedWidth, fixedHeight;
		public RectOffset border;

		public Vector2 CalcSize(GUIContent content) { return Measure(content.text, fontSize); }

		internal static Vector2 Measure(string text, int size)
		{
			float s = size > 0 ? size : 16;
			string[] lines = (text ?? "").Split('\n');
			int longest = 0;
			foreach (string l in lines)
				if (l.Length > longest) longest = l.Length;
			return new Vector2(0.5f * s * longest, 1.2f * s * lines.Length);
		}
	}

	public class GUISkin : ScriptableObject
	{
		public Font font;
		public GUIStyle label = new GUIStyle(), button = new GUIStyle(), textField = new GUIStyle(), box = new GUIStyle(),
			horizontalScrollbar = new GUIStyle(), verticalScrollbar = new GUIStyle();

		public GUIStyle GetStyle(string name)
		{
			// Only the label style is found by name here, while Unity's skin also finds its other
			// built-in and custom styles.
			if (name.ToLowerInvariant() == "label") return label;
			Debug.Log("Unable to find style '" + name + "'");
			return GUIStyle.none;
		}
	}

	public class GUIText : Behaviour
	{
		public string text;
		public int fontSize;
		public Font font;

		public Rect GetScreenRect()
		{
			Vector2 size = GUIStyle.Measure(text, fontSize);
			Vector3 p = transform.position;
			return new Rect(p.x * Screen.width, p.y * Screen.height, size.x, size.y);
		}
	}

	public static class GUIUtility
	{
		public static void RotateAroundPivot(float angle, Vector2 pivotPoint)
		{
			Vector3 p = new Vector3(pivotPoint.x + GUI.offset.x, pivotPoint.y + GUI.offset.y, 0);
			GUI.matrix = Matrix4x4.TRS(p, Quaternion.Euler(0, 0, angle), new Vector3(1, 1, 1))
				* Matrix4x4.TRS(new Vector3(-p.x, -p.y, 0), Quaternion.identity, new Vector3(1, 1, 1)) * GUI.matrix;
		}
	}

	public static class GUI
	{
		public class Item
		{
			public string Kind;
			public Rect Rect;
			public string Content;
		}

		public static List<Item> LastFrame = new List<Item>();
		public static Color color = new Color(1, 1, 1, 1);
		public static Matrix4x4 matrix = Matrix4x4.identity;

		static readonly Rect NoClip = new Rect(-1e7f, -1e7f, 2e7f, 2e7f);
		static List<Item> current = new List<Item>();
		static GUISkin skinSet, defaultSkin;
		static bool clickTaken;
		static string typed = "";
		internal static Vector2 offset;
		static Rect clip = NoClip;
		static readonly Stack<KeyValuePair<Vector2, Rect>> stack = new Stack<KeyValuePair<Vector2, Rect>>();

		public static GUISkin skin
		{
			get
			{
				if (skinSet != null) return skinSet;
				return defaultSkin ?? (defaultSkin = ScriptableObject.CreateInstance<GUISkin>());
			}
			set { skinSet = value; }
		}

		public static void QueueText(string text) { typed += text; }

		internal static void BeginFrame()
		{
			current = new List<Item>();
			clickTaken = false;
			BeginCall();
		}

		// As in the engine, each behaviour's OnGUI starts with the default skin, matrix and colour.
		internal static void BeginCall()
		{
			matrix = Matrix4x4.identity;
			color = new Color(1, 1, 1, 1);
			skinSet = null;
			stack.Clear();
			offset = Vector2.zero;
			clip = NoClip;
		}

		internal static void EndFrame() { LastFrame = current; }

		internal static void ResetState()
		{
			BeginFrame();
			LastFrame = new List<Item>();
			defaultSkin = null;
			typed = "";
		}

		static Rect Intersect(Rect a, Rect b)
		{
			float x = Mathf.Max(a.x, b.x), y = Mathf.Max(a.y, b.y);
			return new Rect(x, y, Mathf.Max(0, Mathf.Min(a.xMax, b.xMax) - x), Mathf.Max(0, Mathf.Min(a.yMax, b.yMax) - y));
		}

		static Rect Shift(Rect r) { return new Rect(r.x + offset.x, r.y + offset.y, r.width, r.height); }

		static void Add(string kind, Rect r, string content)
		{
			Rect c = Intersect(Shift(r), clip);
			if (c.width <= 0 || c.height <= 0) return;
			float x0 = float.MaxValue, y0 = float.MaxValue, x1 = float.MinValue, y1 = float.MinValue;
			for (int i = 0; i < 4; i++)
			{
				Vector3 p = matrix.MultiplyPoint3x4(new Vector3(i % 2 == 0 ? c.xMin : c.xMax, i < 2 ? c.yMin : c.yMax, 0));
				x0 = Mathf.Min(x0, p.x); y0 = Mathf.Min(y0, p.y); x1 = Mathf.Max(x1, p.x); y1 = Mathf.Max(y1, p.y);
			}
			current.Add(new Item { Kind = kind, Rect = new Rect(x0, y0, x1 - x0, y1 - y0), Content = content });
		}

		static bool Clicked(Rect r)
		{
			if (clickTaken || !Input.GetMouseButtonUp(0)) return false;
			// As in the engine, the press and the release both lie in the button.
			if (!Inside(r, Input.mousePosition) || !Inside(r, Input.pressPosition)) return false;
			clickTaken = true;
			return true;
		}

		static bool Inside(Rect r, Vector2 m)
		{
			Vector3 p = matrix.inverse.MultiplyPoint3x4(new Vector3(m.x, Screen.height - m.y, 0));
			Vector2 q = new Vector2(p.x, p.y);
			return clip.Contains(q) && Shift(r).Contains(q);
		}

		public static bool Button(Rect position, Texture image)
		{
			Add("button", position, image != null ? image.name : "");
			return Clicked(position);
		}

		public static bool Button(Rect position, string text) { return Button(position, text, skin.button); }

		public static bool Button(Rect position, string text, GUIStyle style)
		{
			Add("button", position, text);
			return Clicked(position);
		}

		public static void DrawTexture(Rect position, Texture image) { DrawTexture(position, image, ScaleMode.StretchToFill); }

		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode)
		{
			// The scale mode is ignored and only an entry with the image's name is recorded,
			// unlike Unity, which fits the image by that mode.
			if (image == null) { Debug.Log("null texture passed to GUI.DrawTexture"); return; }
			Add("texture", position, image.name);
		}

		public static void Label(Rect position, string text) { Add("label", position, text); }

		public static string TextField(Rect position, string text, int maxLength)
		{
			// All queued text goes to whichever text field is drawn next, whether or not it has
			// focus. In Unity only the focused field receives keystrokes.
			text = (text ?? "") + typed;
			typed = "";
			if (text.Length > maxLength) text = text.Substring(0, maxLength);
			Add("textfield", position, text);
			return text;
		}

		static void Push(Vector2 newOffset, Rect area)
		{
			stack.Push(new KeyValuePair<Vector2, Rect>(offset, clip));
			clip = Intersect(clip, Shift(area));
			offset = newOffset;
		}

		static void Pop()
		{
			if (stack.Count == 0) return;
			KeyValuePair<Vector2, Rect> top = stack.Pop();
			offset = top.Key;
			clip = top.Value;
		}

		public static void BeginGroup(Rect position) { Push(new Vector2(offset.x + position.x, offset.y + position.y), position); }

		public static void EndGroup() { Pop(); }

		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect)
		{
			scrollPosition.x = Mathf.Clamp(scrollPosition.x, 0, Mathf.Max(viewRect.width - position.width, 0));
			scrollPosition.y = Mathf.Clamp(scrollPosition.y, 0, Mathf.Max(viewRect.height - position.height, 0));
			Push(new Vector2(offset.x + position.x - scrollPosition.x - viewRect.x, offset.y + position.y - scrollPosition.y - viewRect.y), position);
			return scrollPosition;
		}

		public static void EndScrollView() { Pop(); }
	}
}
