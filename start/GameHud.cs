// The game scene's HUD beyond the unit, squad and deploy panels: the objectives list, the battle log and the in-mission menu.
using EvteLio.SpaceHulk.GUI;
using UnityEngine;

public static partial class GameScenes
{
	static void GameHud(GameObject uiCamera, GameObject hud)
	{
	}
}
