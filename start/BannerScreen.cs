// The hub's banner configurator, as the MainMenu scene file holds it.
using EvteLio.SpaceHulk.GUI;
using UnityEngine;

public static partial class GameScenes
{
	static void BannerScreen(GameScreen hub)
	{
	}
}
