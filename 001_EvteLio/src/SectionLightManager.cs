/*
 * Section asset manager for lights, found lazily with FindObjectOfType and forgotten on destroy;
 * it adds no assets itself, so its lists fill only through AddSectionAsset.
 */
using UnityEngine;

public class SectionLightManager : SectionAssetManager<SectionLight>
{
	private static SectionLightManager instance = null;
	public static SectionLightManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType(typeof(SectionLightManager)) as SectionLightManager;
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
