/*
 * Base for components that show one selectable kind of section object under a named child root.
 * The root is found or created on first use. Changing SelectedIndex or SectionType clears the
 * root's children, and FacingIndex turns each child to one of four y angles. Subclasses supply the
 * root name and the list of candidate objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public abstract class SectionDefinition<T> : MonoBehaviour
{
	private bool forceChange = false;
	private Transform _root;
	private Transform Root
	{
		get
		{
			if (_root == null)
			{
				Transform transform = this.transform.FindChild(RootName);
				if (transform != null)
				{
					_root = transform;
				}
				else
				{
					_root = new GameObject(RootName).transform;
					_root.parent = this.transform;
					_root.transform.localPosition = Vector3.zero;
				}
			}
			return _root;
		}

	}

	[SerializeField]
	private int selectedIndex = -1;

	[SerializeField]
	private SectionType _sectionType;
	public SectionType SectionType
	{
		get
		{
			return this._sectionType;;
		}
		set
		{
			if (value != this._sectionType)
			{
				_sectionType = value;
				// Forces the SelectedIndex setter to clear the children even when the index is
				// already 0.
				forceChange = true;
				SelectedIndex = 0;
			}
		}
	}
	private static List<int> facingList = new List<int>()
	{
		0,
		90,
		180,
		270
	};

	[SerializeField]
	private int _facingIndex = 0;
	public int FacingIndex
	{
		get
		{
			return this._facingIndex; ;
		}
		set
		{
			if (value != this._facingIndex)
			{
				this._facingIndex = value;
				ChangeFacing(_facingIndex);
			}
		}
	}
	private void ChangeFacing(int index)
	{
		// Out-of-range indices leave the children unchanged, though the setter has already stored
		// the index.
		if (index >= 0 && index < facingList.Count)
		{
			foreach (Transform child in Root.transform)
			{
				// Keeps the existing x and z Euler angles; only the y angle
				// comes from the facing list, for example index 2 gives 180.
				child.localRotation = Quaternion.Euler(child.localEulerAngles.x, facingList[index], child.localEulerAngles.z);
			}
		}
	}

	protected abstract string RootName { get; }
	public int SelectedIndex
	{
		get
		{
			return this.selectedIndex;
		}
		// On a change the setter stores the new index and destroys the children under the root.
		set
		{
			if (this.selectedIndex != value || forceChange)
			{
                forceChange = false;
                this.selectedIndex = value;
                // Children are destroyed from the last index down because DestroyImmediate removes
                // each one at once, which shifts the later indices.
                for (int i = Root.childCount - 1; i >= 0; i--)
				{
					DestroyImmediate(Root.GetChild(i).gameObject);
				}
			}
		}
	}

	public abstract List<T> GetObjectList();

	public static string[] GetFacingList()
	{
		return facingList.Select(f => f.ToString() + "°").ToArray();
	}
}
