/*
 * Section definition for props, with a root named Props and candidates taken from the prop manager
 * for the current section type.
 */
using System.Collections.Generic;
using UnityEngine;

public class SectionPropDefinition : SectionDefinition<SectionProp>
{
	protected override string RootName
	{
		get { return "Props"; }
	}

	public override List<SectionProp> GetObjectList()
	{
		return SectionPropManager.Instance.GetSectionAssets(SectionType);
	}

}
