// Stands in for the NGUI plug-in's controls and event plumbing (EventDelegate, UIProgressBar, UISlider, UIScrollBar, UIToggle, UIInput, UIPopupList, UIButton, UIButtonMessage, UIForwardEvents, UITweener).
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

// Reference fields below carry [HideInInspector] so the stand-in's scene loading leaves them unset (an unset reference means none) instead of filling them with some object of the scene.

/// <summary>A call to a parameterless method, either a delegate or a method named on a target behaviour.</summary>
public class EventDelegate
{
	public delegate void Callback();

	public MonoBehaviour target;
	public string methodName;
	Callback mCallback;

	public EventDelegate(Callback call) { mCallback = call; }
	public EventDelegate(MonoBehaviour target, string methodName) { this.target = target; this.methodName = methodName; }

	public bool Execute()
	{
		if (mCallback != null)
		{
			mCallback();
			return true;
		}
		if (target == null || string.IsNullOrEmpty(methodName)) return false;
		MethodInfo m = null;
		for (System.Type t = target.GetType(); t != null && m == null; t = t.BaseType)
			m = t.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, System.Type.EmptyTypes, null);
		if (m == null) return false;
		m.Invoke(m.IsStatic ? null : target, null);
		return true;
	}

	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		foreach (EventDelegate del in list.ToArray())
			if (del != null) del.Execute();
	}
}

public class UIProgressBar : MonoBehaviour
{
	/// <summary>The bar whose change notification is running.</summary>
	public static UIProgressBar current;

	[SerializeField] protected float mValue = 1f;

	public List<EventDelegate> onChange = new List<EventDelegate>();

	/// <summary>0..1; a change runs onChange.</summary>
	public float value
	{
		get { return mValue; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (mValue == v) return;
			mValue = v;
			if (current == null)
			{
				current = this;
				try { EventDelegate.Execute(onChange); }
				finally { current = null; }
			}
		}
	}

	/// <summary>Sent by the UI camera to the selected bar: the arrow keys move the value by a tenth.</summary>
	void OnKey(KeyCode key)
	{
		if (key == KeyCode.LeftArrow || key == KeyCode.DownArrow) value = mValue - 0.1f;
		else if (key == KeyCode.RightArrow || key == KeyCode.UpArrow) value = mValue + 0.1f;
	}
}

public class UISlider : UIProgressBar
{
	[SerializeField, HideInInspector] UILabel mLabel;

	/// <summary>The text shown on the slider; unset, it is the first label below the slider.</summary>
	public UILabel label
	{
		get
		{
			if (mLabel == null) mLabel = GetComponentInChildren<UILabel>();
			return mLabel;
		}
		set { mLabel = value; }
	}
}

public class UIScrollBar : UISlider
{
}

public class UIToggle : MonoBehaviour
{
	/// <summary>The toggle whose change notification is running.</summary>
	public static UIToggle current;

	/// <summary>Toggles of one hierarchy sharing a non-zero group act as radio buttons: checking one clears the others.</summary>
	public int group = 0;

	[SerializeField] bool mIsActive;

	public List<EventDelegate> onChange = new List<EventDelegate>();

	public bool value
	{
		get { return mIsActive; }
		set
		{
			if (mIsActive == value) return;
			mIsActive = value;
			if (value && group != 0)
			{
				foreach (UIToggle other in transform.root.GetComponentsInChildren<UIToggle>(true))
					if (other != this && other.group == group) other.value = false;
			}
			UIToggle prev = current;
			current = this;
			try { EventDelegate.Execute(onChange); }
			finally { current = prev; }
		}
	}

	/// <summary>Sent by the UI camera on a click: checks the toggle, or unchecks it outside a group (a group's checked toggle stays checked).</summary>
	void OnClick()
	{
		if (enabled && (group == 0 || !mIsActive)) value = !mIsActive;
	}
}

public class UIInput : MonoBehaviour
{
	/// <summary>The input whose submit or change notification is running.</summary>
	public static UIInput current;

	[SerializeField, HideInInspector] UILabel mLabel;
	[SerializeField] string mDefaultText = "";
	[SerializeField] string mValue = "";

	public List<EventDelegate> onSubmit = new List<EventDelegate>();
	public List<EventDelegate> onChange = new List<EventDelegate>();

	/// <summary>The label that shows the text; unset, it is the first label below the input.</summary>
	public UILabel label
	{
		get
		{
			if (mLabel == null) mLabel = GetComponentInChildren<UILabel>();
			return mLabel;
		}
		set { mLabel = value; }
	}

	public string defaultText
	{
		get { return mDefaultText; }
		set { mDefaultText = value; }
	}

	/// <summary>The typed text; the label shows it (or the default text when empty). A change runs onChange.</summary>
	public string value
	{
		get { return mValue; }
		set
		{
			if (value == null) value = "";
			if (mValue == value) return;
			mValue = value;
			if (label != null) label.text = string.IsNullOrEmpty(mValue) ? mDefaultText : mValue;
			UIInput prev = current;
			current = this;
			try { EventDelegate.Execute(onChange); }
			finally { current = prev; }
		}
	}

	/// <summary>True while the field has the keyboard focus (it is UICamera's selected object).</summary>
	public bool isSelected
	{
		get { return UICamera.selectedObject == gameObject; }
		set
		{
			if (value) UICamera.selectedObject = gameObject;
			else if (UICamera.selectedObject == gameObject) UICamera.selectedObject = null;
		}
	}

	/// <summary>Whether the text is selected when the field gets the focus, so that typing replaces it.</summary>
	public bool selectAllTextOnFocus = true;
	bool allSelected;

	void OnSelect(bool selected) { allSelected = selected && selectAllTextOnFocus; }

	/// <summary>Sent by the UI camera to the selected field: typed text is added (replacing a selected text), a backspace
	/// removes a character, Enter submits.</summary>
	void OnInput(string text)
	{
		foreach (char c in text)
		{
			if (allSelected && c != '\n' && c != '\r') { allSelected = false; value = ""; if (c == '\b') continue; }
			if (c == '\b') { if (mValue.Length > 0) value = mValue.Substring(0, mValue.Length - 1); }
			else if (c == '\n' || c == '\r') Submit();
			else value = mValue + c;
		}
	}

	/// <summary>Sent by the UI camera to the selected field: Enter submits.</summary>
	void OnKey(KeyCode key) { if (key == KeyCode.Return || key == KeyCode.KeypadEnter) Submit(); }

	/// <summary>Enter pressed: runs onSubmit.</summary>
	public void Submit()
	{
		UIInput prev = current;
		current = this;
		try { EventDelegate.Execute(onSubmit); }
		finally { current = prev; }
	}
}

public class UIPopupList : MonoBehaviour
{
	/// <summary>The list whose change notification is running.</summary>
	public static UIPopupList current;

	public List<string> items = new List<string>();
	[SerializeField] string mSelectedItem;

	public List<EventDelegate> onChange = new List<EventDelegate>();

	/// <summary>The chosen item; a change runs onChange.</summary>
	public string value
	{
		get { return mSelectedItem; }
		set
		{
			if (mSelectedItem == value) return;
			mSelectedItem = value;
			UIPopupList prev = current;
			current = this;
			try { EventDelegate.Execute(onChange); }
			finally { current = prev; }
		}
	}
}

public class UIButton : MonoBehaviour
{
}

/// <summary>Sends functionName(gameObject) to target when the object is clicked.</summary>
public class UIButtonMessage : MonoBehaviour
{
	[HideInInspector] public GameObject target;
	public string functionName;

	void OnClick()
	{
		if (enabled && !string.IsNullOrEmpty(functionName))
			(target != null ? target : gameObject).SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
	}
}

/// <summary>Passes the UICamera events it receives on to target.</summary>
public class UIForwardEvents : MonoBehaviour
{
	[HideInInspector] public GameObject target;
	public bool onHover = false;
	public bool onPress = false;
	public bool onClick = false;
	public bool onDrag = false;
	public bool onScroll = false;

	void OnHover(bool isOver)
	{
		if (onHover && target != null) target.SendMessage("OnHover", isOver, SendMessageOptions.DontRequireReceiver);
	}

	void OnPress(bool pressed)
	{
		if (onPress && target != null) target.SendMessage("OnPress", pressed, SendMessageOptions.DontRequireReceiver);
	}

	void OnClick()
	{
		if (onClick && target != null) target.SendMessage("OnClick", gameObject, SendMessageOptions.DontRequireReceiver);
	}

	void OnDrag(Vector2 delta)
	{
		if (onDrag && target != null) target.SendMessage("OnDrag", delta, SendMessageOptions.DontRequireReceiver);
	}

	void OnScroll(float delta)
	{
		if (onScroll && target != null) target.SendMessage("OnScroll", delta, SendMessageOptions.DontRequireReceiver);
	}
}

/// <summary>Base of NGUI's tweens: runs a factor 0..1 over duration on the stand-in clock, forward or back.</summary>
public class UITweener : MonoBehaviour
{
	public float duration = 1f;

	float mFactor = 0f;
	float mAmountPerDelta = 1f;

	public void Play(bool forward)
	{
		float speed = duration > 0f ? 1f / duration : 1000f;
		mAmountPerDelta = forward ? speed : -speed;
		enabled = true;
	}

	void Update()
	{
		mFactor = Mathf.Clamp01(mFactor + mAmountPerDelta * Time.deltaTime);
		if ((mAmountPerDelta > 0f && mFactor >= 1f) || (mAmountPerDelta < 0f && mFactor <= 0f))
			enabled = false;
	}
}
