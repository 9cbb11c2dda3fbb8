// Part of the engine stand-in: immediate-mode GUI; calls return the values passed in (a button is pressed only when the host asks for it), Event.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum EventType
	{
		MouseDown = 0, MouseUp = 1, MouseMove = 2, MouseDrag = 3, KeyDown = 4, KeyUp = 5, ScrollWheel = 6, Repaint = 7, Layout = 8,
		DragUpdated = 9, DragPerform = 10, DragExited = 15, Ignore = 11, Used = 12, ValidateCommand = 13, ExecuteCommand = 14, ContextClick = 16
	}
	[Flags] public enum EventModifiers { None = 0, Shift = 1, Control = 2, Alt = 4, Command = 8, Numeric = 16, CapsLock = 32, FunctionKey = 64 }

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
		public EventType rawType { get { return type; } }
		public bool shift { get { return (modifiers & EventModifiers.Shift) != 0; } set { modifiers = value ? modifiers | EventModifiers.Shift : modifiers & ~EventModifiers.Shift; } }
		public bool control { get { return (modifiers & EventModifiers.Control) != 0; } set { modifiers = value ? modifiers | EventModifiers.Control : modifiers & ~EventModifiers.Control; } }
		public bool alt { get { return (modifiers & EventModifiers.Alt) != 0; } set { modifiers = value ? modifiers | EventModifiers.Alt : modifiers & ~EventModifiers.Alt; } }
		public bool command { get { return (modifiers & EventModifiers.Command) != 0; } set { modifiers = value ? modifiers | EventModifiers.Command : modifiers & ~EventModifiers.Command; } }
		public bool functionKey { get { return (modifiers & EventModifiers.FunctionKey) != 0; } }
		public bool isKey { get { return type == EventType.KeyDown || type == EventType.KeyUp; } }
		public bool isMouse { get { return type >= EventType.MouseDown && type <= EventType.MouseDrag; } }
		public void Use() { type = EventType.Used; }
		public static Event KeyboardEvent(string key) { return new Event { type = EventType.KeyDown, keyCode = (KeyCode)Enum.Parse(typeof(KeyCode), key, true) }; }
		public EventType GetTypeForControl(int controlID) { return type; }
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

	public enum ImagePosition { ImageLeft = 0, ImageAbove = 1, ImageOnly = 2, TextOnly = 3 }
	public enum TextClipping { Overflow = 0, Clip = 1 }
	public enum ScaleMode { StretchToFill = 0, ScaleAndCrop = 1, ScaleToFit = 2 }
	public enum FocusType { Native = 0, Keyboard = 1, Passive = 2 }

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
		public GUIStyleState normal = new GUIStyleState(), hover = new GUIStyleState(), active = new GUIStyleState(), focused = new GUIStyleState(),
			onNormal = new GUIStyleState(), onHover = new GUIStyleState(), onActive = new GUIStyleState(), onFocused = new GUIStyleState();
		public RectOffset border = new RectOffset(), margin = new RectOffset(), padding = new RectOffset(), overflow = new RectOffset();
		public Font font;
		public int fontSize;
		public FontStyle fontStyle;
		public TextAnchor alignment;
		public bool wordWrap, richText = true, stretchWidth = true, stretchHeight;
		public TextClipping clipping;
		public ImagePosition imagePosition;
		public Vector2 contentOffset;
		public float fixedWidth, fixedHeight;
		public float lineHeight { get { return fontSize > 0 ? fontSize * 1.2f : 16f; } }
		public static GUIStyle none { get { return new GUIStyle(); } }
		public GUIStyle() { }
		public GUIStyle(GUIStyle other)
		{
			if (other == null) return;
			name = other.name; font = other.font; fontSize = other.fontSize; fontStyle = other.fontStyle; alignment = other.alignment; wordWrap = other.wordWrap;
			richText = other.richText; fixedWidth = other.fixedWidth; fixedHeight = other.fixedHeight; clipping = other.clipping; imagePosition = other.imagePosition;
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
			float per = fontSize > 0 ? fontSize * 0.55f : 7f;
			return new Vector2((content?.text?.Length ?? 0) * per + padding.horizontal, lineHeight + padding.vertical);
		}
		public float CalcHeight(GUIContent content, float width)
		{
			Vector2 s = CalcSize(content);
			return wordWrap && width > 0f ? Mathf.Ceil(s.x / width) * lineHeight + padding.vertical : s.y;
		}
		public void CalcMinMaxWidth(GUIContent content, out float minWidth, out float maxWidth) { minWidth = maxWidth = CalcSize(content).x; }
		public void Draw(Rect position, GUIContent content, bool isHover, bool isActive, bool on, bool hasKeyboardFocus) { }
		public void Draw(Rect position, bool isHover, bool isActive, bool on, bool hasKeyboardFocus) { }
		public static implicit operator GUIStyle(string str) { return GUI.skin.GetStyle(str); }
	}

	public sealed class GUISkin : ScriptableObject
	{
		public Font font;
		public GUIStyle box = new GUIStyle { name = "box" }, label = new GUIStyle { name = "label" }, button = new GUIStyle { name = "button" },
			toggle = new GUIStyle { name = "toggle" }, textField = new GUIStyle { name = "textfield" }, textArea = new GUIStyle { name = "textarea" },
			window = new GUIStyle { name = "window" }, horizontalSlider = new GUIStyle(), horizontalSliderThumb = new GUIStyle(),
			verticalSlider = new GUIStyle(), verticalSliderThumb = new GUIStyle(), horizontalScrollbar = new GUIStyle(), verticalScrollbar = new GUIStyle(),
			scrollView = new GUIStyle();
		public GUIStyle[] customStyles = new GUIStyle[0];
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
		public static int hotControl { get; set; }
		public static string systemCopyBuffer { get; set; } = "";
		public static int GetControlID(FocusType focus) { return ++nextId; }
		public static int GetControlID(int hint, FocusType focus) { return ++nextId; }
		public static int GetControlID(int hint, FocusType focus, Rect position) { return ++nextId; }
		public static object GetStateObject(Type t, int controlID)
		{
			if (!stateObjects.TryGetValue((t, controlID), out object o)) stateObjects[(t, controlID)] = o = Activator.CreateInstance(t);
			return o;
		}
		public static object QueryStateObject(Type t, int controlID) { return stateObjects.TryGetValue((t, controlID), out object o) ? o : null; }
		public static Vector2 GUIToScreenPoint(Vector2 p) { return p; }
		public static Vector2 ScreenToGUIPoint(Vector2 p) { return p; }
		public static void RotateAroundPivot(float angle, Vector2 pivotPoint) { }
		public static void ScaleAroundPivot(Vector2 scale, Vector2 pivotPoint) { }
		public static void ExitGUI() { }
	}

	public sealed class TextEditor
	{
		public GUIContent content = new GUIContent();
		public string text { get { return content.text; } set { content.text = value ?? ""; } }
		public int pos, selectPos, cursorIndex, selectIndex;
		public Rect position;
		public bool multiline, hasHorizontalCursor;
		public GUIStyle style = GUIStyle.none;
		public Vector2 scrollOffset;
		public bool hasSelection { get { return pos != selectPos; } }
		public string SelectedText { get { int a = Mathf.Min(pos, selectPos), b = Mathf.Max(pos, selectPos); return text.Substring(Mathf.Clamp(a, 0, text.Length), Mathf.Clamp(b - a, 0, text.Length - Mathf.Clamp(a, 0, text.Length))); } }
		public void OnFocus() { SelectAll(); }
		public void OnLostFocus() { }
		public void SelectAll() { selectPos = selectIndex = 0; pos = cursorIndex = text.Length; }
		public void SelectNone() { selectPos = selectIndex = pos; }
		public void MoveTextEnd() { pos = selectPos = cursorIndex = selectIndex = text.Length; }
		public void MoveTextStart() { pos = selectPos = cursorIndex = selectIndex = 0; }
		public void Copy() { GUIUtility.systemCopyBuffer = SelectedText; }
		public bool Paste() { ReplaceSelection(GUIUtility.systemCopyBuffer); return true; }
		public bool Cut() { Copy(); return DeleteSelection(); }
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
		public static Color color = Color.white, backgroundColor = Color.white, contentColor = Color.white;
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
		public static void Box(Rect position, string text) { Note("Box", text); }
		public static void Box(Rect position, string text, GUIStyle style) { Note("Box", text); }
		public static void Box(Rect position, GUIContent content) { Note("Box", T(content)); }
		public static void Box(Rect position, GUIContent content, GUIStyle style) { Note("Box", T(content)); }
		public static void Box(Rect position, Texture image) { Note("Box", T(image)); }
		public static bool Button(Rect position, string text) { return Pressed(text); }
		public static bool Button(Rect position, string text, GUIStyle style) { return Pressed(text); }
		public static bool Button(Rect position, GUIContent content) { return Pressed(T(content)); }
		public static bool Button(Rect position, GUIContent content, GUIStyle style) { return Pressed(T(content)); }
		public static bool Button(Rect position, Texture image) { return Pressed(T(image)); }
		public static bool Button(Rect position, Texture image, GUIStyle style) { return Pressed(T(image)); }
		public static bool RepeatButton(Rect position, string text) { return Pressed(text); }
		public static bool RepeatButton(Rect position, string text, GUIStyle style) { return Pressed(text); }
		public static bool Toggle(Rect position, bool value, string text) { return Pressed(text) ? !value : value; }
		public static bool Toggle(Rect position, bool value, string text, GUIStyle style) { return Pressed(text) ? !value : value; }
		public static bool Toggle(Rect position, bool value, GUIContent content) { return Pressed(T(content)) ? !value : value; }
		public static bool Toggle(Rect position, bool value, GUIContent content, GUIStyle style) { return Pressed(T(content)) ? !value : value; }
		public static bool Toggle(Rect position, bool value, Texture image) { return Pressed(T(image)) ? !value : value; }
		public static string TextField(Rect position, string text) { Note("TextField", NameOrText(text)); return text; }
		public static string TextField(Rect position, string text, int maxLength) { Note("TextField", NameOrText(text)); return text; }
		public static string TextField(Rect position, string text, GUIStyle style) { Note("TextField", NameOrText(text)); return text; }
		public static string TextField(Rect position, string text, int maxLength, GUIStyle style) { Note("TextField", NameOrText(text)); return text; }
		public static string TextArea(Rect position, string text) { Note("TextArea", NameOrText(text)); return text; }
		public static string TextArea(Rect position, string text, GUIStyle style) { Note("TextArea", NameOrText(text)); return text; }
		public static string PasswordField(Rect position, string password, char maskChar) { Note("PasswordField", ""); return password; }
		public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue) { return value; }
		public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue, GUIStyle slider, GUIStyle thumb) { return value; }
		public static float VerticalSlider(Rect position, float value, float topValue, float bottomValue) { return value; }
		public static float HorizontalScrollbar(Rect position, float value, float size, float leftValue, float rightValue) { return value; }
		public static float VerticalScrollbar(Rect position, float value, float size, float topValue, float bottomValue) { return value; }
		public static int Toolbar(Rect position, int selected, string[] texts) { return Choose(selected, texts); }
		public static int Toolbar(Rect position, int selected, string[] texts, GUIStyle style) { return Choose(selected, texts); }
		public static int Toolbar(Rect position, int selected, GUIContent[] contents) { return Choose(selected, contents.Select(T).ToArray()); }
		public static int SelectionGrid(Rect position, int selected, string[] texts, int xCount) { return Choose(selected, texts); }
		public static int SelectionGrid(Rect position, int selected, string[] texts, int xCount, GUIStyle style) { return Choose(selected, texts); }
		public static int SelectionGrid(Rect position, int selected, GUIContent[] content, int xCount) { return Choose(selected, content.Select(T).ToArray()); }
		internal static int Choose(int selected, string[] texts)
		{
			for (int i = 0; i < texts.Length; i++) if (Pressed(texts[i])) selected = i;
			return selected;
		}
		public static void DrawTexture(Rect position, Texture image) { }
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) { }
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend) { }
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend, float imageAspect) { }
		public static void DrawTextureWithTexCoords(Rect position, Texture image, Rect texCoords) { }
		public static void BeginGroup(Rect position) { }
		public static void BeginGroup(Rect position, string text) { }
		public static void BeginGroup(Rect position, GUIStyle style) { }
		public static void BeginGroup(Rect position, GUIContent content, GUIStyle style) { }
		public static void EndGroup() { }
		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect) { return scrollPosition; }
		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect, bool alwaysShowHorizontal, bool alwaysShowVertical) { return scrollPosition; }
		public static void EndScrollView() { }
		public static void EndScrollView(bool handleScrollWheel) { }
		public static void ScrollTo(Rect position) { }
		public delegate void WindowFunction(int id);
		public static Rect Window(int id, Rect clientRect, WindowFunction func, string text) { Note("Window", text); func(id); return clientRect; }
		public static Rect Window(int id, Rect clientRect, WindowFunction func, string text, GUIStyle style) { Note("Window", text); func(id); return clientRect; }
		public static Rect Window(int id, Rect clientRect, WindowFunction func, GUIContent content) { Note("Window", T(content)); func(id); return clientRect; }
		public static Rect ModalWindow(int id, Rect clientRect, WindowFunction func, string text) { Note("Window", text); func(id); return clientRect; }
		public static void DragWindow() { }
		public static void DragWindow(Rect position) { }
		public static void FocusWindow(int windowID) { }
		public static void BringWindowToFront(int windowID) { }
		public static void UnfocusWindow() { }
		public static void SetNextControlName(string name) { nextName = name ?? ""; }
		public static string GetNameOfFocusedControl() { return focused; }
		public static void FocusControl(string name) { focused = name ?? ""; }
		static string NameOrText(string text) { string n = nextName; nextName = ""; return n.Length > 0 ? n + "=" + text : text; }
	}

	/// <summary>Automatic-layout variants of <see cref="GUI"/>: same behaviour, no positions.</summary>
	public static class GUILayout
	{
		static readonly Rect none = new Rect();
		public static GUILayoutOption Width(float width) { return new GUILayoutOption("Width", width); }
		public static GUILayoutOption Height(float height) { return new GUILayoutOption("Height", height); }
		public static GUILayoutOption MinWidth(float minWidth) { return new GUILayoutOption("MinWidth", minWidth); }
		public static GUILayoutOption MaxWidth(float maxWidth) { return new GUILayoutOption("MaxWidth", maxWidth); }
		public static GUILayoutOption MinHeight(float minHeight) { return new GUILayoutOption("MinHeight", minHeight); }
		public static GUILayoutOption MaxHeight(float maxHeight) { return new GUILayoutOption("MaxHeight", maxHeight); }
		public static GUILayoutOption ExpandWidth(bool expand) { return new GUILayoutOption("ExpandWidth", expand); }
		public static GUILayoutOption ExpandHeight(bool expand) { return new GUILayoutOption("ExpandHeight", expand); }

		public static void Label(string text, params GUILayoutOption[] options) { GUI.Label(none, text); }
		public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { GUI.Label(none, text); }
		public static void Label(GUIContent content, params GUILayoutOption[] options) { GUI.Label(none, content); }
		public static void Label(GUIContent content, GUIStyle style, params GUILayoutOption[] options) { GUI.Label(none, content); }
		public static void Label(Texture image, params GUILayoutOption[] options) { GUI.Label(none, image); }
		public static void Label(Texture image, GUIStyle style, params GUILayoutOption[] options) { GUI.Label(none, image); }
		public static void Box(string text, params GUILayoutOption[] options) { GUI.Box(none, text); }
		public static void Box(string text, GUIStyle style, params GUILayoutOption[] options) { GUI.Box(none, text); }
		public static void Box(GUIContent content, params GUILayoutOption[] options) { GUI.Box(none, content); }
		public static void Box(Texture image, params GUILayoutOption[] options) { GUI.Box(none, image); }
		public static bool Button(string text, params GUILayoutOption[] options) { return GUI.Button(none, text); }
		public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) { return GUI.Button(none, text); }
		public static bool Button(GUIContent content, params GUILayoutOption[] options) { return GUI.Button(none, content); }
		public static bool Button(GUIContent content, GUIStyle style, params GUILayoutOption[] options) { return GUI.Button(none, content); }
		public static bool Button(Texture image, params GUILayoutOption[] options) { return GUI.Button(none, image); }
		public static bool Button(Texture image, GUIStyle style, params GUILayoutOption[] options) { return GUI.Button(none, image); }
		public static bool RepeatButton(string text, params GUILayoutOption[] options) { return GUI.RepeatButton(none, text); }
		public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return GUI.Toggle(none, value, text); }
		public static bool Toggle(bool value, string text, GUIStyle style, params GUILayoutOption[] options) { return GUI.Toggle(none, value, text); }
		public static bool Toggle(bool value, GUIContent content, params GUILayoutOption[] options) { return GUI.Toggle(none, value, content); }
		public static bool Toggle(bool value, GUIContent content, GUIStyle style, params GUILayoutOption[] options) { return GUI.Toggle(none, value, content); }
		public static bool Toggle(bool value, Texture image, params GUILayoutOption[] options) { return GUI.Toggle(none, value, image); }
		public static string TextField(string text, params GUILayoutOption[] options) { return GUI.TextField(none, text); }
		public static string TextField(string text, int maxLength, params GUILayoutOption[] options) { return GUI.TextField(none, text); }
		public static string TextField(string text, GUIStyle style, params GUILayoutOption[] options) { return GUI.TextField(none, text); }
		public static string TextField(string text, int maxLength, GUIStyle style, params GUILayoutOption[] options) { return GUI.TextField(none, text); }
		public static string TextArea(string text, params GUILayoutOption[] options) { return GUI.TextArea(none, text); }
		public static string TextArea(string text, GUIStyle style, params GUILayoutOption[] options) { return GUI.TextArea(none, text); }
		public static string PasswordField(string password, char maskChar, params GUILayoutOption[] options) { return GUI.PasswordField(none, password, maskChar); }
		public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options) { return value; }
		public static float VerticalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options) { return value; }
		public static int Toolbar(int selected, string[] texts, params GUILayoutOption[] options) { return GUI.Choose(selected, texts); }
		public static int Toolbar(int selected, string[] texts, GUIStyle style, params GUILayoutOption[] options) { return GUI.Choose(selected, texts); }
		public static int Toolbar(int selected, GUIContent[] contents, params GUILayoutOption[] options) { return GUI.Choose(selected, contents.Select(GUI.T).ToArray()); }
		public static int SelectionGrid(int selected, string[] texts, int xCount, params GUILayoutOption[] options) { return GUI.Choose(selected, texts); }
		public static int SelectionGrid(int selected, string[] texts, int xCount, GUIStyle style, params GUILayoutOption[] options) { return GUI.Choose(selected, texts); }
		public static int SelectionGrid(int selected, GUIContent[] content, int xCount, params GUILayoutOption[] options) { return GUI.Choose(selected, content.Select(GUI.T).ToArray()); }
		public static int SelectionGrid(int selected, GUIContent[] content, int xCount, GUIStyle style, params GUILayoutOption[] options) { return GUI.Choose(selected, content.Select(GUI.T).ToArray()); }
		public static void Space(float pixels) { }
		public static void FlexibleSpace() { }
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
		public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text, params GUILayoutOption[] options) { return GUI.Window(id, screenRect, func, text); }
		public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text, GUIStyle style, params GUILayoutOption[] options) { return GUI.Window(id, screenRect, func, text); }
		public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, GUIContent content, params GUILayoutOption[] options) { return GUI.Window(id, screenRect, func, content); }
	}

	public static class GUILayoutUtility
	{
		public static Rect GetLastRect() { return new Rect(); }
		public static Rect GetRect(float width, float height) { return new Rect(0f, 0f, width, height); }
		public static Rect GetRect(float width, float height, params GUILayoutOption[] options) { return new Rect(0f, 0f, width, height); }
		public static Rect GetRect(GUIContent content, GUIStyle style, params GUILayoutOption[] options) { Vector2 s = style.CalcSize(content); return new Rect(0f, 0f, s.x, s.y); }
	}
}
