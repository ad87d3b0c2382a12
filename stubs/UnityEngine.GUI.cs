// Stand-in for Unity's immediate-mode GUI (UnityEngine.GUI and its styles). Nothing is drawn: each OnGUI pass
// records what it showed (boxes, labels, buttons, text fields, the focused control) for the host to read;
// the host clicks a button by its text and fills a text field by its place in the pass (Host.cs).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Font : Object { }
	public class RectOffset { public int left, right, top, bottom; public RectOffset() { } public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; } }
	public class GUIStyleState { public Texture2D background; public Color textColor = Color.black; }
	public class GUIStyle
	{
		public GUIStyleState normal = new GUIStyleState();
		public bool wordWrap;
		public Font font;
		public TextAnchor alignment;
		public RectOffset padding = new RectOffset();
		public string name = "";
	}
	public class GUISkin : ScriptableObject { public Font font; }

	public class GUIEntry
	{
		public string kind, text, controlName;
		public Rect rect;
		public override string ToString() { return kind + " \"" + text + "\""; }
	}

	public static class GUI
	{
		public static GUISkin skin;
		public static Color color = Color.white;
		public static int depth;
		internal static List<GUIEntry> pass = new List<GUIEntry>();
		public static List<GUIEntry> lastPass = new List<GUIEntry>();
		public static string focused = "", lastFocused = "";
		internal static string pendingClick, nextName;
		internal static readonly Dictionary<int, string> pendingFills = new Dictionary<int, string>();
		static int fields;

		internal static void BeginPass() { pass = new List<GUIEntry>(); fields = 0; nextName = null; focused = ""; }
		internal static void EndPass()
		{
			lastPass = pass;
			lastFocused = focused;
		}
		static GUIEntry Add(string kind, Rect rect, string text)
		{
			var e = new GUIEntry { kind = kind, rect = rect, text = text ?? "", controlName = nextName };
			nextName = null;
			pass.Add(e);
			return e;
		}

		public static void Box(Rect r, string text) { Add("Box", r, text); }
		public static void Box(Rect r, string text, GUIStyle style) { Add("Box", r, text); }
		public static void Label(Rect r, string text) { Add("Label", r, text); }
		public static void Label(Rect r, string text, GUIStyle style) { Add("Label", r, text); }
		public static void Label(Rect r, string text, string style) { Add("Label", r, text); }
		public static bool Button(Rect r, string text)
		{
			Add("Button", r, text);
			if (pendingClick == null || pendingClick != text) return false;
			pendingClick = null;
			return true;
		}
		/// <summary>
		/// maxLength is ignored in this stub, so a filled text can run past the limit, unlike
		/// Unity, which keeps the field to at most maxLength characters.
		/// </summary>
		public static string TextField(Rect r, string text, int maxLength) { return TextField(r, text); }
		public static string TextField(Rect r, string text)
		{
			string fill;
			if (pendingFills.TryGetValue(fields, out fill)) { pendingFills.Remove(fields); text = fill; }
			fields++;
			Add("TextField", r, text);
			return text;
		}
		public static void DrawTexture(Rect r, Texture image) { Add("Texture", r, ""); }
		/// <summary>
		/// Groups do nothing in this stub: rects recorded inside a group keep their own
		/// coordinates, unlike Unity, where a group offsets and clips the controls inside it.
		/// </summary>
		public static void BeginGroup(Rect r) { }
		public static void EndGroup() { }
		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect) { return scrollPosition; }
		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect, bool alwaysShowHorizontal, bool alwaysShowVertical) { return scrollPosition; }
		public static void EndScrollView() { }
		public static void SetNextControlName(string name) { nextName = name; }
		public static void FocusControl(string name) { focused = name; }
	}
}
