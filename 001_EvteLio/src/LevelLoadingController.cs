/*
 * Runs the level loading screen: Awake fills in the mission name, image and brief for the current
 * level and hides the play button; Start begins loading the game scene additively. SetReadyToPlay
 * swaps the loading panel for the play button, and the play press destroys the loading UI root and
 * updates the in-game GUI. IsShown reports true until this controller is destroyed.
 */
using UnityEngine;

using EvteLio.SpaceHulk.GUI;

public class LevelLoadingController : MonoBehaviour
{
	#region SERIALIZABLE MEMBERS

	[SerializeField]
	private GameObject plane;

	[SerializeField]
	private GameObject Root;
	[SerializeField]
	private UILabel TipLabel;
	[SerializeField]
	private UILabel MissionNameLabel;
	[SerializeField]
	private Renderer MissionImageRenderer;
	[SerializeField]
	private GameObject PlayButton;
	[SerializeField]
	private GameObject LoadingPanel;
	[SerializeField]
	private MissionBriefScreen BriefScreen;

	#endregion

	#region PROPERTIES

	public static LevelLoadingController Instance
	{
		get;

		private set;
	}

	#endregion

	#region UNITY

	void Awake()
	{
		PlayButton.SetActive(false);

		Instance = this;

		Screen.showCursor = true;

		// Mission icons are set only when the world model is initialized, a campaign is selected
		// and that campaign has an in-game mission.
		if(GarroTix.NetworkedCombatSystem.Model.WorldModel.IsInitialized && GarroTix.NetworkedCombatSystem.Model.WorldModel.Instance.CurrentCampaignHasBeenSelected()
			&& GarroTix.NetworkedCombatSystem.Model.WorldModel.Instance.CurrentCampaign.InGameMission != null)
		{
			BriefScreen.SetMissionIcons(GarroTix.NetworkedCombatSystem.Model.WorldModel.Instance.CurrentCampaign.InGameMission.IsFlashMission);
		}

		// If no mission matches the level name, the label, image and brief keep their scene
		// defaults.
		var mission = MissionController.Instance.GetMission(GarroTix.NetworkedCombatSystem.Model.SHModel.Instance.LevelName);
		if (mission != null)
		{
			MissionNameLabel.text = mission.LocalizedName;
			// A missing resource or a resource that is not a Texture2D gives null through the as
			// cast.
			MissionImageRenderer.material.mainTexture = Resources.Load("Levels/Textures/MissionImage_" + mission.TextureKey) as Texture2D;

			BriefScreen.SetMission(mission);
		}

		// Remove cache.
		GameController.CleanMemory();
	}

	void Start()
	{
		// Start loading the game scene.
		// When it is loaded, Unity will initialize it and object awake(),start() and update() will be called.

		Application.LoadLevelAdditiveAsync(Scenes.Game);	
	}

	#endregion

	#region PUBLIC METHODS

	public void SetReadyToPlay()
	{
		PlayButton.SetActive(true);


		LoadingPanel.SetActive(false);
	}

	public void OnPlayButtonPressed()
	{
		 // DestroyImmediate removes the loading UI at once, before the GUI update that follows in
		 // the same call.
		 DestroyImmediate(Root);

		//setup gamegui before showing game
		IngameGUIManager.Instance.UpdateGUI();
	}

	#endregion

	#region PRIVATE & PROTECTED METHODS

	protected void OnDestroy()
	{
		Instance = null;
	}

	#endregion

	#region STATIC PUBLIC METHODS

	/// <summary>
	/// Instance is cleared in OnDestroy, so this turns false once the controller is gone.
	/// </summary>
	public static bool IsShown()
	{
		return(Instance != null);
	}

	#endregion
}
