using EvteLio.MissionControlSystem;
using EvteLio.SpaceHulk.GUI;
using GarroTix;

/// <summary>
/// One place to reach the managers the game holds: each property returns the current instance.
/// </summary>
public static class Manager
{
	public static SceneManager SceneManager
	{
		get { return global::SceneManager.Instance; }
	}

	/// <summary>
	/// The ID registry of the current scene manager; null when there is no scene manager.
	/// </summary>
	public static IDManager IDManager
	{
		get { return global::SceneManager.Instance != null ? global::SceneManager.Instance.IDManager : null; }
	}

	public static GarroTix.NetworkedCombatSystem.Model.SHModel SHModel
	{
		get { return GarroTix.NetworkedCombatSystem.Model.SHModel.Instance; }
	}

	public static MissionControlManager MissionControlManager
	{
		get { return EvteLio.MissionControlSystem.MissionControlManager.Instance; }
	}

	public static GUIManager GUIManager
	{
		get { return EvteLio.SpaceHulk.GUI.GUIManager.Instance; }
	}
}
