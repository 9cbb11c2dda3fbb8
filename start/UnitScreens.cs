// The hub's unit screens (stats, loadout, skills, appearance and name) and the reserve, as the MainMenu scene file holds them.
using EvteLio.SpaceHulk.GUI;
using UnityEngine;

public static partial class GameScenes
{
	static void UnitScreens(GameScreen hub)
	{
	}
}
