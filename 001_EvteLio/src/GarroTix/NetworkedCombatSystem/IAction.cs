/*
 * Action contract: it computes a hint, returns that hint as path segments, and performs with a
 * bool result.
 */
using System.Collections.Generic;
using GarroTix.NetworkedCombatSystem.Model;
using UnityEngine;

namespace GarroTix.NetworkedCombatSystem
{
	public interface IAction
	{
		void ComputeHint();
		bool Perform();

		List<PathSegment> GetHint();
	}
}
