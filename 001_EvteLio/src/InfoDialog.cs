using EvteLio.Helpers;
using UnityEngine;

/// <summary>
/// Info dialog class.
/// </summary>
public class InfoDialog : MonoBehaviour
{
	/// <summary>
	/// Opens the InfoDialog.
	/// </summary>
	public static void Open(string title, string infoText)
	{
		// open dialog
		TXWindow win = TXPanel.OpenPanel(GUIPrefabs.Instance.InfoDialogPrefab, null, true) as TXWindow;

		// get dialog content controller
		InfoDialog dlg = win.GetComponent<InfoDialog>();
		
		// set content
		win.Title = title;

		// set label
		UILabel lbl = TransformHelper.FindChildRecursively(dlg.transform, "Content/Label").GetComponent<UILabel>();
		// The label is found by the "Content/Label" path inside the dialog prefab.
		lbl.text = infoText;
	}

	/// <summary>
	/// Triggered when OK button clicked.
	/// </summary>
	public void OnOkClick()
	{
		// close windows
		this.GetComponent<TXWindow>().Close(null);
	}

}
