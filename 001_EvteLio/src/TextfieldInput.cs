/*
 * Edits a TextMesh through a hidden GUI text field placed off screen. OnGUI feeds keystrokes to
 * that field and reads back its caret, and Update mirrors the text and caret into the mesh and a
 * blinking cursor object and also handles clicks. A left click on this object's collider starts
 * editing, while a click elsewhere, Enter or Tab ends it. The result is kept when non-empty and
 * otherwise reverted to the text held when editing started, and each step is reported upward with
 * SendMessageUpwards.
 */
using System;
using UnityEngine;

public class TextfieldInput : MonoBehaviour
{
	public GUIScreens ownerScreen;

	public TextMesh textMesh;

	public float spaceWidth = 0.1f;

	public int maxCharacters = 15;

	public int guiWidth = 160;

	private bool textFieldActive;

	private bool inputFinished;

	private int cursorPos;

	private string textToEdit = string.Empty;

	private float cursorTime;

	private float cursorPosition;

	public GameObject cursor;

	public bool scrollText;

	public bool passwordField;

	private int oldCursorPos;

	private Vector3 cursorOffset;

	private string originalText;

	public bool controlEnabled = true;

	private Vector3 originalPosition;

	public bool useEmailKeyboard = false;

	private string oldText = string.Empty;

	private bool tabPressed;

	private bool enterPressed;

	public string restrictedInput = ":";

	private float scrollOffset;

	public TextSize textSize;

	
	/// <summary>
	/// When true, the next drawn field drops any selection and puts its caret at the end of the
	/// text.
	/// </summary>
	private bool firstTime = true;

	
	private void Awake()
	{
		this.textMesh = (this.gameObject.GetComponent(typeof(TextMesh)) as TextMesh);
		this.textSize = new TextSize(this.textMesh);
		this.cursorOffset = this.cursor.transform.localPosition;
		this.originalPosition = this.textMesh.transform.localPosition;
	}

	
	private void Start()
	{
		this.firstTime = true;
		this.cursor.SetActive(false);
	}

	
	public void OnMouseDownEvent()
	{
		if (!this.controlEnabled)
		{
			return;
		}
		if (GUIControllerObsolete.Instance.State != GUIController.States.Idle || GUIControllerObsolete.Instance.CurrentScreen != this.ownerScreen)
		{
			return;
		}
		this.firstTime = true;
		if (this.textFieldActive)
		{
			return;
		}
		if (this.passwordField)
		{
			// Password editing starts empty, but the previous value is kept as originalText so
			// that an empty result restores it.
			string previousText = this.textToEdit;
			this.ShowInput(string.Empty);
			this.originalText = previousText;
		}
		else
		{
			this.ShowInput(this.textMesh.text);
		}
	}

	
	public void OnMouseOutDownEvent()
	{
		if (!this.controlEnabled)
		{
			return;
		}
		// Only raises a flag. OnGUI ends the edit on its next event while the field is active, and
		// ShowInput clears the flag when editing starts.
		this.inputFinished = true;
	}

	
	private void ShowInput(string val)
	{
		this.textFieldActive = true;
		this.cursorTime = 0f;
		this.inputFinished = false;
		this.tabPressed = false;
		this.enterPressed = false;
		this.textToEdit = val;
		this.cursorPos = 0;
		this.originalText = val;
		base.SendMessageUpwards("StartEditingText", this.textMesh, SendMessageOptions.DontRequireReceiver);
	}

	
	private void OnGUI()
	{
		if (!this.controlEnabled)
		{
			return;
		}
		if (GUIControllerObsolete.Instance.CurrentScreen != this.ownerScreen)
		{
			return;
		}
		if (this.textFieldActive)
		{
			Event current = Event.current;
			if (current.isKey)
			{
				// Enter and Tab finish only on key-up. Backspace, arrow, paging, Home/End and
				// Control keys skip this filter and go straight to the field.
				if (current.type == EventType.KeyUp && (current.keyCode == KeyCode.Return || current.keyCode == KeyCode.KeypadEnter))
				{
					this.enterPressed = true;
					this.inputFinished = true;
					current.Use();
				}
				else if (current.keyCode != KeyCode.Backspace && current.keyCode != KeyCode.LeftArrow && current.keyCode != KeyCode.RightArrow && current.keyCode != KeyCode.UpArrow && current.keyCode != KeyCode.DownArrow && current.keyCode != KeyCode.PageUp && current.keyCode != KeyCode.PageDown && current.keyCode != KeyCode.Home && current.keyCode != KeyCode.End && current.keyCode != KeyCode.LeftControl && current.keyCode != KeyCode.RightControl)
				{
					if (current.keyCode == KeyCode.Tab && current.type == EventType.KeyUp)
					{
						this.inputFinished = true;
						this.tabPressed = true;
						current.Use();
					}
					else
					{
						// At the length limit the event returns before the field is drawn, so the
						// key is not inserted; the field also caps the length itself.
						if (this.textToEdit.Length >= this.maxCharacters)
						{
							return;
						}
						if (this.restrictedInput.IndexOf(current.character) != -1)
						{
							current.Use();
							return;
						}
					}
				}
			}
			if (this.inputFinished)
			{
				this.InputFinished();
			}
			else
			{
				// The field sits far off screen so it takes keyboard focus and editing without
				// being seen, while the mesh shows the result instead.
				Rect position = new Rect(-1000f, -1000f, (float)this.guiWidth, 20f);
				GUI.SetNextControlName("textField");
				this.textToEdit = GUI.TextField(position, this.textToEdit, this.maxCharacters);
				GUI.FocusControl("textField");
				TextEditor textEditor = GUIUtility.GetStateObject(typeof(TextEditor), GUIUtility.keyboardControl) as TextEditor;
				if (this.scrollText)
				{
					Vector3 localPosition = this.originalPosition;
					float num = textEditor.style.CalcSize(textEditor.content).x;
					float width = this.textSize.Width;
					// Converts the field's pixel scroll into mesh units: a mesh 2 units wide for
					// 200 pixels of content gives 0.01 per pixel, so a scrollOffset.x of 50 at
					// scale 1 shifts the mesh by 0.5.
					float num2 = width / num;
					localPosition.x += textEditor.scrollOffset.x * num2 * this.textMesh.transform.localScale.x;
					this.textMesh.transform.localPosition = localPosition;
				}
				if (this.firstTime)
				{
					textEditor.SelectNone();
					textEditor.MoveTextEnd();
					this.firstTime = false;
				}
				// selectPos is the caret index that Update uses to split the text.
				this.cursorPos = textEditor.selectPos;
			}
		}
	}

	
	public void InputFinished()
	{
		if (!this.controlEnabled)
		{
			return;
		}
		this.textFieldActive = false;
		this.TrySave(this.textToEdit);
	}

	
	private void TrySave(string text)
	{
		// An empty result is the only one rejected, and it brings back originalText.
		if (this.IsValid(text))
		{
			this.SetFromValue(text);
			base.SendMessageUpwards("TextEdited", this.textMesh, SendMessageOptions.DontRequireReceiver);
		}
		else
		{
			this.SetFromValue(this.originalText);
			base.SendMessageUpwards("TextReset", this.textMesh, SendMessageOptions.DontRequireReceiver);
		}
		if (this.tabPressed)
		{
			base.SendMessageUpwards("TextTab", this, SendMessageOptions.DontRequireReceiver);
		}
		if (this.enterPressed)
		{
			base.SendMessageUpwards("TextEnter", this, SendMessageOptions.DontRequireReceiver);
		}
		this.tabPressed = false;
		this.enterPressed = false;
		this.firstTime = true;
		this.cursor.SetActive(false);
	}

	
	private bool IsValid(string text)
	{
		return text != string.Empty;
	}

	
	private void Update()
	{
		if (!this.controlEnabled)
		{
			return;
		}
		if (GUIControllerObsolete.Instance.State != GUIController.States.Idle || GUIControllerObsolete.Instance.CurrentScreen != this.ownerScreen)
		{
			return;
		}
		if (this.textFieldActive)
		{
			// The mesh is rebuilt only when the text or the caret has changed.
			if (this.oldCursorPos != this.cursorPos || this.oldText != this.textToEdit)
			{
				if (this.cursorPos > this.textToEdit.Length)
				{
					this.cursorPos = this.textToEdit.Length;
				}
				if (this.passwordField)
				{
					this.textMesh.text = new string('*', this.cursorPos);
				}
				else
				{
					this.textMesh.text = this.textToEdit.Substring(0, this.cursorPos);
				}
				// At this point the mesh holds only the text before the caret, so its renderer
				// bounds, read from their z size, give the caret offset.
				this.cursorPosition = this.textMesh.renderer.bounds.size.z;
				// A trailing space adds no drawn glyph to the bounds, so spaceWidth is added for
				// it.
				if (this.cursorPos != 0 && this.textToEdit[this.cursorPos - 1] == ' ')
				{
					this.cursorPosition += this.spaceWidth;
				}
				if (this.passwordField)
				{
					this.textMesh.text += new string('*', this.textToEdit.Length - this.cursorPos);
				}
				else
				{
					this.textMesh.text += this.textToEdit.Substring(this.cursorPos);
				}
				this.oldText = this.textToEdit;
				this.oldCursorPos = this.cursorPos;
			}
			this.cursorTime += Time.deltaTime;
			this.cursor.transform.localPosition = this.cursorOffset + new Vector3(this.cursorPosition, 0f, 0f);
			// Blinks on a half-second cycle: shown for the first 0.25 seconds, hidden for the next
			// 0.25, then the timer restarts.
			if (this.cursorTime < 0.25f)
			{
				this.cursor.SetActive(true);
			}
			else if (this.cursorTime < 0.5f)
			{
				this.cursor.SetActive(false);
			}
			else
			{
				this.cursorTime = 0f;
			}
		}
		else
		{
			this.cursorTime = 0f;
		}
		// A left click on this object's own collider starts editing, while a click on anything
		// else, on nothing, or any right or middle click ends it; this object needs a collider for
		// any of it.
		if (base.collider != null && Input.GetMouseButtonDown(0))
		{
			Ray ray = GUIControllerObsolete.Instance.GUICamera.ScreenPointToRay(Input.mousePosition);
			RaycastHit raycastHit;
			if (Physics.Raycast(ray, out raycastHit, float.PositiveInfinity))
			{
				if (raycastHit.collider.transform == base.transform)
				{
					this.OnMouseDownEvent();
				}
				else
				{
					this.OnMouseOutDownEvent();
				}
			}
			else
			{
				this.OnMouseOutDownEvent();
			}
		}
		else if (base.collider != null && (Input.GetMouseButtonDown(1) || Input.GetMouseButtonDown(2)))
		{
			this.OnMouseOutDownEvent();
		}
	}

	
	private void SetFromValue(string val)
	{
		this.textToEdit = val;
		if (this.passwordField)
		{
			this.textMesh.text = new string('*', this.textToEdit.Length);
		}
		else
		{
			this.textMesh.text = this.textToEdit;
		}
	}

	
	public string GetText()
	{
		// Ends editing and returns the current text without validating it or sending any message;
		// a disabled control yields an empty string.
		if (!this.controlEnabled)
		{
			return string.Empty;
		}
		this.tabPressed = false;
		this.enterPressed = false;
		this.cursor.SetActive(false);
		this.textFieldActive = false;
		this.firstTime = true;
		return this.textToEdit;
	}
}
