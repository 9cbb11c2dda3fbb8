// Part of the engine stand-in: immediate-mode GUI; calls return the values passed in (a button is pressed only when the host asks for it), Event.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum EventType
	{
		MouseDown = 0, MouseUp = 1, MouseDrag = 3, KeyDown = 4, KeyUp = 5, Repaint = 7, Layout = 8, Used = 12, ExecuteCommand = 14	}
	[Flags] public enum EventModifiers { None = 0, Shift = 1, Control = 2, Alt = 4, Command = 8, Numeric = 16 }

	public sealed class Event
	{
		public static Event current { get; set; }
		public EventType type;
		public KeyCode keyCode;
		public char character;
		public EventModifiers modifiers;
		public Vector2 mousePosition, delta;
		public int button, clickCount;
		public string commandName = "";
		public Event() { }
		public Event(Event other) { type = other.type; keyCode = other.keyCode; character = other.character; modifiers = other.modifiers; mousePosition = other.mousePosition; delta = other.delta; button = other.button; clickCount = other.clickCount; commandName = other.commandName; }
		public bool shift { get { return (modifiers & EventModifiers.Shift) != 0; } set { modifiers = value ? modifiers | EventModifiers.Shift : modifiers & ~EventModifiers.Shift; } }
		public bool control { get { return (modifiers & EventModifiers.Control) != 0; } set { modifiers = value ? modifiers | EventModifiers.Control : modifiers & ~EventModifiers.Control; } }
		public bool alt { get { return (modifiers & EventModifiers.Alt) != 0; } set { modifiers = value ? modifiers | EventModifiers.Alt : modifiers & ~EventModifiers.Alt; } }
		public bool command { get { return (modifiers & EventModifiers.Command) != 0; } set { modifiers = value ? modifiers | EventModifiers.Command : modifiers & ~EventModifiers.Command; } }
		public bool isKey { get { return type == EventType.KeyDown || type == EventType.KeyUp; } }
		public bool isMouse { get { return type >= EventType.MouseDown && type <= EventType.MouseDrag; } }
		public void Use() { type = EventType.Used; }
	}

	[Serializable]
	public sealed class GUIContent
	{
		public string text = "", tooltip = "";
		public Texture image;
		public static GUIContent none { get { return new GUIContent(""); } }
		public GUIContent() { }
		public GUIContent(string text) { this.text = text ?? ""; }
		public GUIContent(string text, string tooltip) : this(text) { this.tooltip = tooltip ?? ""; }
		public GUIContent(Texture image) { this.image = image; }
		public GUIContent(string text, Texture image) : this(text) { this.image = image; }
		public GUIContent(string text, Texture image, string tooltip) : this(text, tooltip) { this.image = image; }
		public GUIContent(Texture image, string tooltip) { this.image = image; this.tooltip = tooltip ?? ""; }
		public GUIContent(GUIContent src) { text = src.text; tooltip = src.tooltip; image = src.image; }
	}

	/// <summary>
	/// These enums have no members in this stub, unlike Unity, where ImagePosition and TextClipping
	/// name their layouts and clipping modes, so only the zero default can be held.
	/// </summary>
	public enum ImagePosition { }
	public enum TextClipping { }

	[Serializable]
	public sealed class GUIStyleState
	{
		public Texture2D background;
		public Color textColor = Color.black;
	}

	[Serializable]
	public sealed class RectOffset
	{
		public int left, right, top, bottom;
		public RectOffset() { }
		public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
		public int horizontal { get { return left + right; } }
		public int vertical { get { return top + bottom; } }
		public Rect Add(Rect r) { return new Rect(r.x - left, r.y - top, r.width + horizontal, r.height + vertical); }
		public Rect Remove(Rect r) { return new Rect(r.x + left, r.y + top, r.width - horizontal, r.height - vertical); }
	}

	[Serializable]
	public sealed class GUIStyle
	{
		public string name = "";
		public GUIStyleState normal = new GUIStyleState(), hover = new GUIStyleState(), active = new GUIStyleState(), onHover = new GUIStyleState();
		public RectOffset border = new RectOffset(), margin = new RectOffset(), padding = new RectOffset();
		public Font font;
		public int fontSize;
		public FontStyle fontStyle;
		public TextAnchor alignment;
		public bool wordWrap, richText = true;
		public TextClipping clipping;
		public ImagePosition imagePosition;
		public float fixedWidth, fixedHeight;
		/// <summary>
		/// Unity takes line height from the font, but this stub derives it from fontSize alone:
		/// size 10 gives 12, and an unset size gives 16.
		/// </summary>
		public float lineHeight { get { return fontSize > 0 ? fontSize * 1.2f : 16f; } }
		public static GUIStyle none { get { return new GUIStyle(); } }
		public GUIStyle() { }
		public GUIStyle(GUIStyle other)
		{
			if (other == null) return;
			name = other.name; font = other.font; fontSize = other.fontSize; fontStyle = other.fontStyle; alignment = other.alignment; wordWrap = other.wordWrap;
			richText = other.richText; fixedWidth = other.fixedWidth; fixedHeight = other.fixedHeight; clipping = other.clipping; imagePosition = other.imagePosition;
			// The copy leaves onHover as a fresh default state instead of copying it, unlike
			// Unity's copy constructor, which copies every style setting.
			normal = new GUIStyleState { background = other.normal.background, textColor = other.normal.textColor };
			hover = new GUIStyleState { background = other.hover.background, textColor = other.hover.textColor };
			active = new GUIStyleState { background = other.active.background, textColor = other.active.textColor };
			border = new RectOffset(other.border.left, other.border.right, other.border.top, other.border.bottom);
			margin = new RectOffset(other.margin.left, other.margin.right, other.margin.top, other.margin.bottom);
			padding = new RectOffset(other.padding.left, other.padding.right, other.padding.top, other.padding.bottom);
		}
		/// <summary>A rough size: 7 pixels per character at the default size, one line high.</summary>
		public Vector2 CalcSize(GUIContent content)
		{
			// Unity measures the text with the style's font, but here width is character count
			// times a fixed rate: fontSize 20 gives 11 per character, so "Start" is 55 plus
			// horizontal padding.
			float per = fontSize > 0 ? fontSize * 0.55f : 7f;
			return new Vector2((content?.text?.Length ?? 0) * per + padding.horizontal, lineHeight + padding.vertical);
		}
		/// <summary>
		/// Both Draw overloads do nothing in this stub, while Unity renders the style.
		/// </summary>
		public void Draw(Rect position, GUIContent content, bool isHover, bool isActive, bool on, bool hasKeyboardFocus) { }
		public void Draw(Rect position, bool isHover, bool isActive, bool on, bool hasKeyboardFocus) { }
		public static implicit operator GUIStyle(string str) { return GUI.skin.GetStyle(str); }
	}

	public sealed class GUISkin : ScriptableObject
	{
		public Font font;
		public GUIStyle box = new GUIStyle { name = "box" }, label = new GUIStyle { name = "label" }, button = new GUIStyle { name = "button" }, toggle = new GUIStyle { name = "toggle" }, textField = new GUIStyle { name = "textfield" }, textArea = new GUIStyle { name = "textarea" }, window = new GUIStyle { name = "window" }, scrollView = new GUIStyle();
		public GUIStyle[] customStyles = new GUIStyle[0];
		/// <summary>
		/// A missing name yields a new empty style carrying that name, whereas Unity logs an error
		/// and returns its error style.
		/// </summary>
		public GUIStyle GetStyle(string styleName) { return FindStyle(styleName) ?? new GUIStyle { name = styleName }; }
		public GUIStyle FindStyle(string styleName)
		{
			foreach (GUIStyle s in new[] { box, label, button, toggle, textField, textArea, window }.Concat(customStyles))
				if (s != null && string.Equals(s.name, styleName, StringComparison.OrdinalIgnoreCase)) return s;
			return null;
		}
	}

	public sealed class GUILayoutOption
	{
		internal readonly string kind; internal readonly object value;
		internal GUILayoutOption(string kind, object value) { this.kind = kind; this.value = value; }
	}

	/// <summary>Keyboard focus and control ids for the immediate-mode GUI.</summary>
	public static class GUIUtility
	{
		static int nextId;
		static readonly Dictionary<(Type, int), object> stateObjects = new Dictionary<(Type, int), object>();
		public static int keyboardControl { get; set; }
		/// <summary>
		/// This value is held only in memory here, unlike Unity, where it reads and writes the
		/// system clipboard.
		/// </summary>
		public static string systemCopyBuffer { get; set; } = "";
		public static object GetStateObject(Type t, int controlID)
		{
			if (!stateObjects.TryGetValue((t, controlID), out object o)) stateObjects[(t, controlID)] = o = Activator.CreateInstance(t);
			return o;
		}
	}

	public sealed class TextEditor
	{
		public GUIContent content = new GUIContent();
		public string text { get { return content.text; } set { content.text = value ?? ""; } }
		public int pos, selectPos, cursorIndex, selectIndex;
		public Rect position;
		public GUIStyle style = GUIStyle.none;
		public Vector2 scrollOffset;
		public bool hasSelection { get { return pos != selectPos; } }
		public string SelectedText { get { int a = Mathf.Min(pos, selectPos), b = Mathf.Max(pos, selectPos); return text.Substring(Mathf.Clamp(a, 0, text.Length), Mathf.Clamp(b - a, 0, text.Length - Mathf.Clamp(a, 0, text.Length))); } }
		public void SelectNone() { selectPos = selectIndex = pos; }
		public void MoveTextEnd() { pos = selectPos = cursorIndex = selectIndex = text.Length; }
		public void Copy() { GUIUtility.systemCopyBuffer = SelectedText; }
		public bool DeleteSelection()
		{
			if (!hasSelection) return false;
			int a = Mathf.Min(pos, selectPos), b = Mathf.Max(pos, selectPos);
			text = text.Remove(a, b - a); pos = selectPos = a;
			return true;
		}
		public void ReplaceSelection(string replace) { DeleteSelection(); text = text.Insert(Mathf.Clamp(pos, 0, text.Length), replace ?? ""); pos = selectPos = pos + (replace ?? "").Length; }
		public void Insert(char c) { ReplaceSelection(c.ToString()); }
	}

	/// <summary>The immediate-mode GUI. Nothing is drawn: each call notes its control (see <see cref="controls"/>) and returns
	/// the value passed in; a button returns true when its label was named by <see cref="Press"/> before the frame.</summary>
	public static class GUI
	{
		static GUISkin m_skin;
		static readonly HashSet<string> pressed = new HashSet<string>();
		static string focused = "", nextName = "";
		static int lastFrame = -1;
		static readonly List<string> frameControls = new List<string>();

		public static GUISkin skin { get { return m_skin ?? (m_skin = ScriptableObject.CreateInstance<GUISkin>()); } set { m_skin = value; } }
		public static Color color = Color.white;
		public static bool enabled = true, changed;
		public static int depth;
		public static string tooltip = "";
		public static Matrix4x4 matrix = Matrix4x4.identity;

		/// <summary>Host hook: the next OnGUI pass reports a press of the button(s) with this label.</summary>
		public static void Press(string label) { pressed.Add(label ?? ""); }
		/// <summary>The controls the scripts' OnGUI passes noted during the last frame ("Button: Start", "Label: ...").</summary>
		public static IList<string> controls { get { return frameControls.AsReadOnly(); } }

		internal static void Note(string kind, string text)
		{
			if (lastFrame != Time.frameCount) { lastFrame = Time.frameCount; frameControls.Clear(); }
			if (Event.current == null || Event.current.type != EventType.Layout) frameControls.Add(kind + ": " + text);
		}
		internal static bool Pressed(string text)
		{
			Note("Button", text);
			// Unity reports a button click on the mouse-up event, but this stub reports it only
			// during a Repaint pass, and it removes the pressed label, so only the first enabled
			// button with that label in such a pass returns true.
			if (!enabled || Event.current == null || Event.current.type != EventType.Repaint) return false;
			if (!pressed.Remove(text ?? "")) return false;
			changed = true;
			return true;
		}
		internal static string T(GUIContent c) { return c?.text ?? ""; }
		internal static string T(Texture t) { return t != null ? "[" + t.name + "]" : ""; }

		public static void Label(Rect position, string text) { Note("Label", text); }
		public static void Label(Rect position, string text, GUIStyle style) { Note("Label", text); }
		public static void Label(Rect position, GUIContent content) { Note("Label", T(content)); }
		public static void Label(Rect position, GUIContent content, GUIStyle style) { Note("Label", T(content)); }
		public static void Label(Rect position, Texture image) { Note("Label", T(image)); }
		public static void Label(Rect position, Texture image, GUIStyle style) { Note("Label", T(image)); }
		public static bool Button(Rect position, string text) { return Pressed(text); }
		public static bool Button(Rect position, string text, GUIStyle style) { return Pressed(text); }
		public static bool Button(Rect position, GUIContent content) { return Pressed(T(content)); }
		public static bool Button(Rect position, GUIContent content, GUIStyle style) { return Pressed(T(content)); }
		public static bool Button(Rect position, Texture image) { return Pressed(T(image)); }
		public static bool Button(Rect position, Texture image, GUIStyle style) { return Pressed(T(image)); }
		public static bool Toggle(Rect position, bool value, string text) { return Pressed(text) ? !value : value; }
		public static bool Toggle(Rect position, bool value, string text, GUIStyle style) { return Pressed(text) ? !value : value; }
		public static bool Toggle(Rect position, bool value, GUIContent content) { return Pressed(T(content)) ? !value : value; }
		public static bool Toggle(Rect position, bool value, GUIContent content, GUIStyle style) { return Pressed(T(content)) ? !value : value; }
		public static bool Toggle(Rect position, bool value, Texture image) { return Pressed(T(image)) ? !value : value; }
		/// <summary>
		/// The text is returned unchanged, because no typing reaches the field and maxLength is
		/// ignored, unlike Unity, which edits and truncates the string.
		/// </summary>
		public static string TextField(Rect position, string text) { Note("TextField", NameOrText(text)); return text; }
		public static string TextField(Rect position, string text, int maxLength) { Note("TextField", NameOrText(text)); return text; }
		public static string TextField(Rect position, string text, GUIStyle style) { Note("TextField", NameOrText(text)); return text; }
		public static string TextField(Rect position, string text, int maxLength, GUIStyle style) { Note("TextField", NameOrText(text)); return text; }
		/// <summary>
		/// xCount and style are ignored, and when several labels were pressed, the last one wins.
		/// </summary>
		public static int SelectionGrid(Rect position, int selected, string[] texts, int xCount) { return Choose(selected, texts); }
		public static int SelectionGrid(Rect position, int selected, string[] texts, int xCount, GUIStyle style) { return Choose(selected, texts); }
		public static int SelectionGrid(Rect position, int selected, GUIContent[] content, int xCount) { return Choose(selected, content.Select(T).ToArray()); }
		internal static int Choose(int selected, string[] texts)
		{
			for (int i = 0; i < texts.Length; i++) if (Pressed(texts[i])) selected = i;
			return selected;
		}
		/// <summary>
		/// The scroll position comes back unchanged, since nothing scrolls in this stub.
		/// </summary>
		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect) { return scrollPosition; }
		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect, bool alwaysShowHorizontal, bool alwaysShowVertical) { return scrollPosition; }
		public static void EndScrollView() { }
		public static void EndScrollView(bool handleScrollWheel) { }
		public static void SetNextControlName(string name) { nextName = name ?? ""; }
		/// <summary>
		/// Only the name is stored, and keyboardControl is left as it was, unlike Unity, which
		/// moves keyboard focus.
		/// </summary>
		public static void FocusControl(string name) { focused = name ?? ""; }
		static string NameOrText(string text) { string n = nextName; nextName = ""; return n.Length > 0 ? n + "=" + text : text; }
	}

	/// <summary>Automatic-layout variants of <see cref="GUI"/>: same behaviour, no positions.</summary>
	public static class GUILayout
	{
		static readonly Rect none = new Rect();
		public static GUILayoutOption Width(float width) { return new GUILayoutOption("Width", width); }
		public static GUILayoutOption Height(float height) { return new GUILayoutOption("Height", height); }

		/// <summary>
		/// Layout options and styles are ignored here, and the Begin, End and Space calls below do
		/// nothing, so no positions or sizes are computed.
		/// </summary>
		public static void Label(string text, params GUILayoutOption[] options) { GUI.Label(none, text); }
		public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { GUI.Label(none, text); }
		public static void Label(GUIContent content, params GUILayoutOption[] options) { GUI.Label(none, content); }
		public static void Label(GUIContent content, GUIStyle style, params GUILayoutOption[] options) { GUI.Label(none, content); }
		public static void Label(Texture image, params GUILayoutOption[] options) { GUI.Label(none, image); }
		public static void Label(Texture image, GUIStyle style, params GUILayoutOption[] options) { GUI.Label(none, image); }
		public static bool Button(string text, params GUILayoutOption[] options) { return GUI.Button(none, text); }
		public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) { return GUI.Button(none, text); }
		public static bool Button(GUIContent content, params GUILayoutOption[] options) { return GUI.Button(none, content); }
		public static bool Button(GUIContent content, GUIStyle style, params GUILayoutOption[] options) { return GUI.Button(none, content); }
		public static bool Button(Texture image, params GUILayoutOption[] options) { return GUI.Button(none, image); }
		public static bool Button(Texture image, GUIStyle style, params GUILayoutOption[] options) { return GUI.Button(none, image); }
		public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return GUI.Toggle(none, value, text); }
		public static bool Toggle(bool value, string text, GUIStyle style, params GUILayoutOption[] options) { return GUI.Toggle(none, value, text); }
		public static bool Toggle(bool value, GUIContent content, params GUILayoutOption[] options) { return GUI.Toggle(none, value, content); }
		public static bool Toggle(bool value, GUIContent content, GUIStyle style, params GUILayoutOption[] options) { return GUI.Toggle(none, value, content); }
		public static bool Toggle(bool value, Texture image, params GUILayoutOption[] options) { return GUI.Toggle(none, value, image); }
		public static string TextField(string text, params GUILayoutOption[] options) { return GUI.TextField(none, text); }
		public static string TextField(string text, int maxLength, params GUILayoutOption[] options) { return GUI.TextField(none, text); }
		public static string TextField(string text, GUIStyle style, params GUILayoutOption[] options) { return GUI.TextField(none, text); }
		public static string TextField(string text, int maxLength, GUIStyle style, params GUILayoutOption[] options) { return GUI.TextField(none, text); }
		public static int SelectionGrid(int selected, string[] texts, int xCount, params GUILayoutOption[] options) { return GUI.Choose(selected, texts); }
		public static int SelectionGrid(int selected, string[] texts, int xCount, GUIStyle style, params GUILayoutOption[] options) { return GUI.Choose(selected, texts); }
		public static int SelectionGrid(int selected, GUIContent[] content, int xCount, params GUILayoutOption[] options) { return GUI.Choose(selected, content.Select(GUI.T).ToArray()); }
		public static int SelectionGrid(int selected, GUIContent[] content, int xCount, GUIStyle style, params GUILayoutOption[] options) { return GUI.Choose(selected, content.Select(GUI.T).ToArray()); }
		public static void Space(float pixels) { }
		public static void BeginArea(Rect screenRect) { }
		public static void BeginArea(Rect screenRect, string text) { }
		public static void BeginArea(Rect screenRect, GUIStyle style) { }
		public static void BeginArea(Rect screenRect, string text, GUIStyle style) { }
		public static void BeginArea(Rect screenRect, GUIContent content, GUIStyle style) { }
		public static void BeginArea(Rect screenRect, Texture image) { }
		public static void EndArea() { }
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void BeginHorizontal(GUIStyle style, params GUILayoutOption[] options) { }
		public static void BeginHorizontal(string text, GUIStyle style, params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static void BeginVertical(params GUILayoutOption[] options) { }
		public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options) { }
		public static void BeginVertical(string text, GUIStyle style, params GUILayoutOption[] options) { }
		public static void EndVertical() { }
		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
		public static Vector2 BeginScrollView(Vector2 scrollPosition, GUIStyle style, params GUILayoutOption[] options) { return scrollPosition; }
		public static Vector2 BeginScrollView(Vector2 scrollPosition, bool alwaysShowHorizontal, bool alwaysShowVertical, params GUILayoutOption[] options) { return scrollPosition; }
		public static Vector2 BeginScrollView(Vector2 scrollPosition, GUIStyle horizontalScrollbar, GUIStyle verticalScrollbar, params GUILayoutOption[] options) { return scrollPosition; }
		public static void EndScrollView() { }
	}
}
