/*
 * DLC item contract with a name, a description and an Apply method.
 */
using UnityEngine;

namespace Game.Model.DLC
{
	public interface IDLCItem {
		void Apply();
		string Name { get; }
		string Description { get; }
	}
}
