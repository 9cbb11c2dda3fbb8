/*
 * Phase contract that gives its default action view type.
 */
using System;

namespace GarroTix.NetworkedCombatSystem.Model.Phases
{
	public interface IModelPhase
	{
		Type DefaultActionViewType
		{
			get;
		}
	}
}
