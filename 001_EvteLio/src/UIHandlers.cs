using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// Filter view handler.
/// 
/// This is the UI wrapper handler class
/// to manage visibility of tags.
/// </summary>
[RequireComponent(typeof(UIPopupList))]
public class FilterViewHandler : MonoBehaviour
{
	private UIPopupList popup;
	
	// List of names from dropdown
	private Dictionary<string, string> names = new Dictionary<string, string>();

	// Reversed dictionary for convenience
	private Dictionary<string, string> reverseNames = new Dictionary<string, string>();
	
	/// <summary>
	/// Awake function for initialization.
	/// </summary>
	void Awake()
	{
		// Cache UIPopupList component
		popup = GetComponent<UIPopupList>();

		// Fill dictionary
		foreach (string item in popup.items)
		{
			// Item format is "tag:name". Without a colon, the tag doubles as the display name, and
			// anything after a second colon is ignored.
			string sItem = item.Trim();
			
			// Ignore special delimiters or empty lines
			if (string.IsNullOrEmpty(sItem) || sItem.StartsWith("--")) continue;
			
			string[] entry = sItem.Split(new char[] {':'});
			
			// split tag and name, if only tag is given
			// use that as name too
			string tag = entry[0];
			string name = entry.Length > 1 ? entry[1] : entry[0];

			// Fill dictionary
			names[tag] = name;
			// Names are lowercased so the reverse lookup ignores case. Two tags with the same name
			// collide, and the later one wins.
			reverseNames[name.ToLower()] = tag;
		}
	}

	/// <summary>
	/// Performs initial update of popup list.
	/// </summary>
	public void FilterViewOpened()
	{
		UpdateList();
	}

	/// <summary>
	/// Performs update on tag visibility and refresh of list.
	/// </summary>
	public void FilterViewChanged()
	{
		// An empty tag means a delimiter or an unknown entry, and nothing is toggled.
		string tag = GetItemIdFromValue(popup.value);
		if (string.IsNullOrEmpty(tag)) return;
		
		SceneManager.Instance.SetVisibilityByTag(tag, !SceneManager.Instance.TagFilter[tag]);
		UpdateList();
	}

	// Parses the value of the UIPopupList and returns the tag,
	// which matches it or String.Empty, if no tag found
	private string GetItemIdFromValue(string value)
	{
		// The value is lowercased to match the reverseNames keys.
		string displayName = value.Trim().ToLower();
		
		// This mirrors the "x " prefix that UpdateList uses to mark visible tags. A display name
		// that itself starts with "x" loses its first letter here.
		if (displayName.StartsWith("--"))
			return string.Empty;

		// Remove eventual "display" character
		if (displayName.StartsWith("x"))
			displayName = displayName.Remove(0,1).Trim();
		
		string tag;
		if (!reverseNames.TryGetValue(displayName, out tag))
			return string.Empty;
		
		return tag;
	}

	// Updates the list while preserving order
	private void UpdateList()
	{
		List<string> newList = new List<string>();
		
		// Iterate dictionary
		foreach (string tag in SceneManager.Instance.TagFilter.Keys)
		{
			// Get Item state
			bool show = SceneManager.Instance.TagFilter[tag];

			// Get display name
			string dName;
			// Tags known to the scene but absent from the dropdown's initial items are left out.
			if (!names.TryGetValue(tag, out dName)) continue;

			// Build string to add
			string itemString = (show ? "x " : "  ") + dName;

			// Add item to list
			newList.Add(itemString);
		}
		
		// The list is rebuilt from the TagFilter key order. Delimiter lines from the initial items
		// do not survive the first update.
		popup.items = newList;
	}
}

/// <summary>
/// Class poup list handler.
/// 
/// This is used to implement some complex dropdown
/// behavior and dynamic dropdown items.
/// </summary>
[RequireComponent(typeof(UIPopupList))]
public class UIPopupListHandler : MonoBehaviour
{
	/// <summary>
	/// The label.
	/// </summary>
	public UILabel label;

	private UIPopupList popupList;

	/// <summary>
	/// Awake handler.
	/// </summary>
	void Awake()
	{
		popupList = GetComponent<UIPopupList>();
	}

	/// <summary>
	/// Executed case dropdown value changed.
	/// </summary>
	public void OnValueChanged()
	{
		if (label != null)
			label.text = popupList.value;
	}
}
