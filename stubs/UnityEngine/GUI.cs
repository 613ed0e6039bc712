// Stand-in for UnityEngine (Unity's engine): the immediate-mode GUI (GUI, GUISkin, GUIStyle, GUIStyleState,
// GUIContent, TextAnchor, ScaleMode). One pass a frame handles layout, input and drawing; every control
// drawn is recorded, and the last finished frame's record is GUI.Controls, for the host to print.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine
{
	public static class GUI
	{
		// a control as drawn: screen pixels from the top left, after matrix, groups and scroll
		public class Control
		{
			public string Kind;
			public Rect Rect;
			public string Text;
			public string Texture;
			public bool Enabled;

			public override string ToString()
			{
				string s = string.Format(CultureInfo.InvariantCulture, "{0} {1:0},{2:0} {3:0}x{4:0}", Kind, Rect.x, Rect.y, Rect.width, Rect.height);
				if (!string.IsNullOrEmpty(Text))
					s += " \"" + Text.Replace("\n", "\\n") + "\"";
				if (Texture != null)
					s += " [" + Texture + "]";
				return Enabled ? s : s + " disabled";
			}
		}

		// the controls of the last finished frame
		public static List<Control> Controls = new List<Control>();
		static List<Control> drawn = new List<Control>();

		// the styles only measure text here: the skin is kept, not drawn
		public static GUISkin skin;
		/// <summary>
		/// Kept but never applied here; Unity tints the controls drawn after them.
		/// </summary>
		public static Color color = Color.white, contentColor = Color.white, backgroundColor = Color.white;
		public static bool enabled = true;
		public static Matrix4x4 matrix = Matrix4x4.identity;

		// groups and scroll views: origin of the GUI coordinates, and the clip on screen
		static Vector2 origin;
		static Rect clip;
		static readonly Stack<(Vector2, Rect)> groups = new Stack<(Vector2, Rect)>();
		// this frame's click is taken by the first control under it
		static bool clickUsed;
		// keyboard focus: a control's name, or "#N" for the N-th unnamed text control of the frame
		static string focus, nextName;
		static int unnamed;
		static readonly HashSet<string> names = new HashSet<string>();

		internal static void BeginFrame()
		{
			drawn = new List<Control>();
			// Null each frame until set; in Unity reading it with none set gives the built-in
			// skin.
			skin = null;
			color = contentColor = backgroundColor = Color.white;
			enabled = true;
			matrix = Matrix4x4.identity;
			origin = Vector2.zero;
			clip = new Rect(0, 0, Screen.width, Screen.height);
			groups.Clear();
			clickUsed = false;
			nextName = null;
			unnamed = 0;
			names.Clear();
		}

		internal static void EndFrame()
		{
			Controls = drawn;
			drawn = new List<Control>();
		}

		internal static void ResetState()
		{
			BeginFrame();
			Controls = new List<Control>();
			focus = null;
		}

		/// <summary>
		/// The style argument is ignored here, while Unity draws the control with it.
		/// </summary>
		public static bool Button(Rect r, string text, GUIStyle style = null) { return Clicked(Record("Button", r, text, null)); }
		public static bool Button(Rect r, Texture image, GUIStyle style = null) { return Clicked(Record("Button", r, null, image)); }
		public static bool Button(Rect r, GUIContent content, GUIStyle style = null) { return Clicked(Record("Button", r, content.text, content.image)); }

		public static void Label(Rect r, string text, GUIStyle style = null) { Record("Label", r, text, null); }
		public static void Label(Rect r, Texture image) { Record("Label", r, null, image); }
		public static void Box(Rect r, string text, GUIStyle style = null) { Record("Box", r, text, null); }

		public static void DrawTexture(Rect r, Texture image, ScaleMode mode = ScaleMode.StretchToFill)
		{
			if (mode == ScaleMode.ScaleToFit && image != null && image.width > 0 && image.height > 0)
			{
				float k = Math.Min(r.width / image.width, r.height / image.height);
				r = new Rect(r.x + (r.width - image.width * k) / 2, r.y + (r.height - image.height * k) / 2, image.width * k, image.height * k);
			}
			Record("Texture", r, null, image);
		}

		// a click inside sets the value from its x
		public static float HorizontalSlider(Rect r, float value, float left, float right)
		{
			Rect s = ToScreen(r);
			// Dragging does not move the value here, as it does in Unity's slider.
			if (Clicked(s))
				value = left + Mathf.Clamp((Mouse.x - Math.Min(s.x, s.xMax)) / Math.Abs(s.width), 0, 1) * (right - left);
			Record("Slider", r, value.ToString("0.##", CultureInfo.InvariantCulture), null);
			return value;
		}

		public static string TextArea(Rect r, string text, GUIStyle style = null) { return TextControl("TextArea", r, text, true, '\0'); }
		public static string PasswordField(Rect r, string password, char mask, GUIStyle style) { return TextControl("Password", r, password, false, mask); }

		public static void SetNextControlName(string name) { nextName = name; }
		public static void FocusControl(string name) { focus = string.IsNullOrEmpty(name) ? null : name; }
		// the focused control's name, when a control of that name was drawn this frame
		public static string GetNameOfFocusedControl() { return focus != null && names.Contains(focus) ? focus : string.Empty; }

		public static void BeginGroup(Rect r)
		{
			groups.Push((origin, clip));
			clip = Intersect(clip, ToScreen(r));
			origin += new Vector2(r.x, r.y);
		}

		public static void EndGroup() { (origin, clip) = groups.Pop(); }

		// the view's top left shows at the top left of position, moved by the scroll (kept in range)
		public static Vector2 BeginScrollView(Rect position, Vector2 scroll, Rect view)
		{
			scroll.x = Mathf.Clamp(scroll.x, 0, Math.Max(0, view.width - position.width));
			scroll.y = Mathf.Clamp(scroll.y, 0, Math.Max(0, view.height - position.height));
			groups.Push((origin, clip));
			clip = Intersect(clip, ToScreen(position));
			origin += new Vector2(position.x - view.x - scroll.x, position.y - view.y - scroll.y);
			return scroll;
		}

		public static void EndScrollView() { EndGroup(); }

		// a click focuses the field; the focused one takes this frame's typed text ("\b" deletes)
		static string TextControl(string kind, Rect r, string text, bool multiline, char mask)
		{
			string key = nextName ?? "#" + unnamed++;
			if (nextName != null)
				names.Add(nextName);
			nextName = null;
			text = text ?? string.Empty;
			if (Clicked(ToScreen(r)))
				focus = key;
			if (focus == key && enabled)
				foreach (char c in Input.typed)
				{
					if (c == '\b')
						text = text.Length > 0 ? text.Substring(0, text.Length - 1) : text;
					else if (multiline || c != '\n' && c != '\r')
						text += c;
				}
			Record(kind, r, mask == '\0' ? text : new string(mask, text.Length), null);
			return text;
		}

		static Vector2 Mouse { get { return new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y); } }

		// true when this frame's click is inside the control and its clip, the GUI is enabled and no control took it
		static bool Clicked(Rect s)
		{
			// A control takes the mouse press here, while Unity's buttons fire when it is released
			// over them.
			if (clickUsed || !enabled || !Input.GetMouseButtonDown(0) || !Intersect(s, clip).Contains(Mouse))
				return false;
			return clickUsed = true;
		}

		// records the control if any of it shows; gives its screen rect
		static Rect Record(string kind, Rect r, string text, Texture image)
		{
			Rect s = ToScreen(r);
			Rect v = Intersect(s, clip);
			if (v.width > 0 && v.height > 0)
				drawn.Add(new Control { Kind = kind, Rect = s, Text = text, Texture = image != null ? image.name : null, Enabled = enabled });
			return s;
		}

		static Rect ToScreen(Rect r)
		{
			Vector3 a = matrix.MultiplyPoint3x4(new Vector3(origin.x + r.x, origin.y + r.y, 0));
			Vector3 b = matrix.MultiplyPoint3x4(new Vector3(origin.x + r.xMax, origin.y + r.yMax, 0));
			return new Rect(a.x, a.y, b.x - a.x, b.y - a.y);
		}

		// overlap of two rects (either may have a negative size)
		static Rect Intersect(Rect a, Rect b)
		{
			float x = Math.Max(Math.Min(a.x, a.xMax), Math.Min(b.x, b.xMax)), y = Math.Max(Math.Min(a.y, a.yMax), Math.Min(b.y, b.yMax));
			float x2 = Math.Min(Math.Max(a.x, a.xMax), Math.Max(b.x, b.xMax)), y2 = Math.Min(Math.Max(a.y, a.yMax), Math.Max(b.y, b.yMax));
			return new Rect(x, y, Math.Max(0, x2 - x), Math.Max(0, y2 - y));
		}
	}

	// the placeholders carry no settings: a skin has the default styles
	public class GUISkin : Object
	{
		public Font font;
		public GUIStyle box = new GUIStyle { alignment = TextAnchor.UpperCenter, padding = new RectOffset(4, 4, 4, 4) };
		public GUIStyle button = new GUIStyle { alignment = TextAnchor.MiddleCenter, padding = new RectOffset(6, 6, 3, 3) };
		public GUIStyle label = new GUIStyle { wordWrap = true, padding = new RectOffset(3, 3, 3, 3) };
		public GUIStyle textArea = new GUIStyle { wordWrap = true, padding = new RectOffset(3, 3, 3, 3) };
		public GUIStyle toggle = new GUIStyle { padding = new RectOffset(15, 0, 3, 0) };

		internal static GUISkin FromFile(string path) { return new GUISkin(); }
	}

	public class GUIStyleState
	{
		public Texture2D background;
		public Color textColor = Color.black;
	}

	public class GUIStyle
	{
		public GUIStyleState normal = new GUIStyleState(), hover = new GUIStyleState(), active = new GUIStyleState(), focused = new GUIStyleState();
		public Font font;
		public int fontSize;
		public TextAnchor alignment;
		public bool wordWrap;
		public RectOffset padding = new RectOffset(), border = new RectOffset(), overflow = new RectOffset();

		public GUIStyle() { }
		public GUIStyle(GUIStyle other)
		{
			normal = Copy(other.normal);
			hover = Copy(other.hover);
			active = Copy(other.active);
			focused = Copy(other.focused);
			font = other.font;
			fontSize = other.fontSize;
			alignment = other.alignment;
			wordWrap = other.wordWrap;
			padding = Copy(other.padding);
			border = Copy(other.border);
			overflow = Copy(other.overflow);
		}

		static GUIStyleState Copy(GUIStyleState s) { return new GUIStyleState { background = s.background, textColor = s.textColor }; }
		static RectOffset Copy(RectOffset o) { return new RectOffset(o.left, o.right, o.top, o.bottom); }

		// plain metrics: a character is 0.6 of the font size wide, a line 1.2 of it high (default size 14)
		float Size { get { return fontSize > 0 ? fontSize : 14; } }

		public Vector2 CalcSize(GUIContent content)
		{
			string[] lines = (content.text ?? string.Empty).Split('\n');
			return new Vector2(lines.Max(l => l.Length) * Size * 0.6f + padding.left + padding.right,
				lines.Length * Size * 1.2f + padding.top + padding.bottom);
		}

		public float CalcHeight(GUIContent content, float width)
		{
			int perLine = Math.Max(1, (int)((width - padding.left - padding.right) / (Size * 0.6f))), lines = 0;
			foreach (string line in (content.text ?? string.Empty).Split('\n'))
			{
				lines++;
				if (!wordWrap)
					continue;
				int used = 0;
				foreach (string word in line.Split(' '))
				{
					if (used > 0 && used + 1 + word.Length > perLine)
					{
						lines++;
						used = 0;
					}
					used += (used > 0 ? 1 : 0) + word.Length;
					for (; used > perLine; used -= perLine)
						lines++;
				}
			}
			return lines * Size * 1.2f + padding.top + padding.bottom;
		}
	}

	public class GUIContent
	{
		internal string text = string.Empty;
		internal Texture image;

		public GUIContent(string text) { this.text = text; }
		public GUIContent(string text, Texture image) { this.text = text; this.image = image; }
		// tooltips are not shown
		public GUIContent(string text, string tooltip) { this.text = text; }
		public GUIContent(Texture image, string tooltip) { this.image = image; }
	}

	// OnGUI runs once a frame here, one pass that takes the input and draws: always a Repaint
	public class Event
	{
		public static readonly Event current = new Event();
		public readonly EventType type = EventType.Repaint;
	}

	public enum EventType { Repaint }

	public enum TextAnchor { UpperCenter, MiddleLeft, MiddleCenter }

	public enum ScaleMode { StretchToFill, ScaleToFit }
}
