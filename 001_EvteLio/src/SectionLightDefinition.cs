/*
 * Section definition for lights, with a root named Lights and candidates taken from the light
 * manager for the current section type.
 */
using System.Collections.Generic;

public class SectionLightDefinition : SectionDefinition<SectionLight>
{
	protected override string RootName
	{
		get { return "Lights"; }
	}

	public override List<SectionLight> GetObjectList()
	{
		return SectionLightManager.Instance.GetSectionAssets(SectionType);
	}
}
