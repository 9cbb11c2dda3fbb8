/*
 * Connects a tag-filter pop-up list to the scene manager's per-tag visibility.
 */
using System;
using EvteLio.TXEditor;
using UnityEngine;

[Obsolete]
public class FilterViewSelector : MonoBehaviour
{
	public void FilterViewOpened(PopUpListButton popup)
	{
		foreach (ListItemData itemData in popup.Items)
		{
			itemData.showIcon = SceneManager.Instance.TagFilter[itemData.Id];
		}
	}

	public void FilterViewChanged(ListItem item)
	{
		// Flips the item's icon and applies the same flag as that tag's visibility.
		item.data.showIcon = !item.data.showIcon;
		SceneManager.Instance.SetVisibilityByTag(item.data.Id, item.data.showIcon);
	}
}
