/*
 * Unit class identifiers for marines, genestealers, blips and objects. FlamerMarine and
 * ClawsMarine are obsolete and point to HeavyMarine and MeleeMarine.
 */
using System;

namespace GarroTix.NetworkedCombatSystem.Model
{
	public enum UnitClassID
	{
		Sergeant,
		Librarian,
		Apothecary,
		HeavyMarine,
		RangedMarine,
		MeleeMarine,
		Blip,
		Genestealer,
		GenestealerScythingTalons,
		GenestealerAcidMaw,
		GenestealerFeederTendrils,
		GenestealerFleshHooks,
		Broodlord,
		Object,
        [Obsolete("Use HeavyMarine")]
		FlamerMarine,
        [Obsolete("Use MeleeMarine")]
		ClawsMarine
	}
}
