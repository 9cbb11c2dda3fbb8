using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base for managers that keep section assets in one list per SectionType.
/// </summary>
public abstract class SectionAssetManager<T> : MonoBehaviour
{
	public Dictionary<SectionType,List<T>> sectionAssets;

	protected abstract void PopulateSectionAssets();

	/// <summary>
	/// Creates an empty list for every SectionType except Invalid, then lets the subclass fill them.
	/// </summary>
	public void Init()
	{
		sectionAssets = new Dictionary<SectionType, List<T>>();
		foreach (SectionType sectionType in Enum.GetValues(typeof(SectionType)))
		{
			if (sectionType != SectionType.Invalid)
			{
                sectionAssets.Add(sectionType, new List<T>());	
			}
		}
		PopulateSectionAssets();
	}
	/// <summary>
	/// T must be a SectionAsset, because the cast result is used without a null check.
	/// </summary>
	public void AddSectionAsset(T asset)
	{
		SectionType sectionType = (asset as SectionAsset).sectionType;
		if (sectionType != SectionType.Invalid)
		{
			sectionAssets[sectionType].Add(asset);			
		}
		else
		{
			Debug.LogError("Tried adding Section Asset with invalid SectionType: " + (asset as SectionAsset).name, (asset as SectionAsset).gameObject);
		}
	}
	/// <summary>
	/// Initialises lazily on first use; returns null for Invalid or any type without a list.
	/// </summary>
	public List<T> GetSectionAssets(SectionType sectionType)
	{
		if (sectionAssets == null)
		{
			Init();
		}
		if (sectionAssets.ContainsKey(sectionType))
		{
			return sectionAssets[sectionType];
		}
		return null;
	}
}
