using UnityEngine;

namespace GarroTix.NetworkedCombatSystem
{
	public interface InteractiveObject
	{	
		/// <summary>
		/// thisObject is the unit that interacts with the object.
		/// </summary>
		void Interact( GarroTix.NetworkedCombatSystem.Model.SHUnit thisObject );
		
		// Returns string that represents item's short description shown on hold
		string GetLocalizedToolTip();
		string GetIcon();
		
		int GetCost();//how much AP is nessecarry to interact with this object
	}
}
