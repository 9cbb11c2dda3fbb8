using UnityEngine;
using EvteLio.TXEditor;

/// <summary>
/// Rename component class.
/// 
/// This class handles the rename dialog user interface.
/// It basically manages a Input text field and a
/// list of suggested names which can be used to
/// autogenerate instance names. 
/// </summary>
public class RenameComponent : MonoBehaviour
{
	/// <summary>
	/// The text.
	/// </summary>
	public UIInput InputText;

	/// <summary>
	/// Gets or sets the component editor.
	/// </summary>
	/// <value>The component editor that called this dialog.</value>
	public IEditableComponent ComponentEditor;

	/// <summary>
	/// Start handler.
	/// </summary>
	void Start ()
	{
	
	}

	/// <summary>
	/// Occurs on autogen click.
	/// </summary>
	public void OnAutoGenClick ()
	{
	}
	
	/// <summary>
	/// Occurs on okay click
	/// </summary>
	public void OnOkClick ()
	{
	}

	/// <summary>
	/// Occurs on cancel click.
	/// </summary>
	public void OnCancelClick ()
	{
		// Close window
		GetComponent<TXWindow>().Close(null);
	}
}
