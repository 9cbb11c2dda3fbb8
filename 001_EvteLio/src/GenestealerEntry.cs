using UnityEngine;

/// <summary>
/// The entry of a lurk zone on the board (named "lurk_&lt;tile id&gt;" so clicks on it reach the
/// action views): whether it can be used and whether it is offered for placing a blip.
/// </summary>
public class GenestealerEntry : MonoBehaviour
{
	private bool selected;
	private bool entryEnabled = true;

	public void SelectPlace()
	{
		selected = true;
	}

	public void DeselectPlace()
	{
		selected = false;
	}

	/// <summary>
	/// A disabled entry cannot be selected.
	/// </summary>
	public void SetEnabled(bool value)
	{
		entryEnabled = value;
		if (!value)
			selected = false;
	}
}
