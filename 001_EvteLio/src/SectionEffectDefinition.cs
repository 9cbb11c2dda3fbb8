/*
 * Section definition for effects, with a root named Effects and candidates taken from the effect
 * manager for the current section type.
 */
using UnityEngine;
using System.Collections.Generic;

public class SectionEffectDefinition : SectionDefinition<SectionEffect>
{
	protected override string RootName
	{
		get { return "Effects"; }
	}

	public override List<SectionEffect> GetObjectList()
	{
		return SectionEffectManager.Instance.GetSectionAssets(SectionType);
	}

}
