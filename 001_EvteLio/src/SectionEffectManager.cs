/*
 * Section asset manager for effects, found lazily with FindObjectOfType and forgotten on destroy;
 * it adds no assets itself, so its lists fill only through AddSectionAsset.
 */
using UnityEngine;

public class SectionEffectManager : SectionAssetManager<SectionEffect>
{
	private static SectionEffectManager instance = null;
	public static SectionEffectManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType(typeof(SectionEffectManager)) as SectionEffectManager;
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
