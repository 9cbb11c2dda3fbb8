/*
 * Section asset manager for props, found lazily with FindObjectOfType and forgotten on destroy; it
 * adds no assets itself, so its lists fill only through AddSectionAsset.
 */
using UnityEngine;

public class SectionPropManager : SectionAssetManager<SectionProp>
{
	private static SectionPropManager instance = null;
	public static SectionPropManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType(typeof(SectionPropManager)) as SectionPropManager;
			}

			return instance;
		}
	}

	private void OnDestroy()
	{
		instance = null;
	}
	protected override void PopulateSectionAssets()
	{
	}
}
