/*
 * Serializable AI unit behaviour states, from Disabled through to Blip.
 */
using System;

namespace Game.AI
{
	[Serializable]
	public enum AIUnitState {
		Disabled,
		Enraged,
		Normal,
		Defensive,
		Regroupe,
		Blip
	}
}
