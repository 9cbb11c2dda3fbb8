/*
 * Serializable AI phases, declared as placing blips, hive mind and actions.
 */
using System;
namespace Game.AI {
	[Serializable]
	public enum AIPhase {
		PlaceBlips,
		HiveMind, 
		Actions
	}
}
