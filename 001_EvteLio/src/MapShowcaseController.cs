/*
 * Frames the strategic camera on a mission map's objective markers and deploy tiles, then plays a
 * timed briefing that reveals each objective, spawns light objects at the matching markers and
 * deploy tiles, and plays voiceover and bullet-point clips. Init must run first, because it fills
 * the objective dictionary and deploy tile list that the coroutine reads and sets the camera zoom
 * and pan bounds. StartShowCaseAnimation stores the coroutine so that OnEnable can restart it
 * after the object is re-enabled. The end-turn key stops the briefing and fades out, and StartGame
 * then destroys the lights, moves the camera to a random deploy tile and clears the marker
 * blacklist.
 */
using UnityEngine;
using System;
using Vectrosity;
using System.Collections;
using System.Collections.Generic;
using Game.Model.Actions;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;
using EvteLio.SpaceHulk.GUI;
using EvteLio.SpaceHulk;
using EvteLio.MissionControlSystem;

/// <summary>
/// Map controller in charge of showing the showcase animation and all the SFX in the map.
/// </summary>
public class MapShowcaseController : MonoBehaviour {
	[SerializeField]	private GameObject MapShowcaseLightPrefab;
	
	/// <summary>
	/// Lights spawned by the briefing coroutine, kept so DestroyLights can remove every one of
	/// them.
	/// </summary>
	private List<GameObject>	lightObjectsList				= new List<GameObject>();
	private List<SHTileModel>	deployTiles;
	/// <summary>
	/// Keyed by the marker's objectiveID text. The coroutine looks keys up by objective number as a
	/// decimal string, so a marker lights up only when its ID reads like "3".
	/// </summary>
	private Dictionary<string, List<GameObject>> objectivesDictionary;
	private bool initialized;
	private Bounds objectBounds;
	/// <summary>
	/// Makes the first encapsulated bounds replace the default Bounds, so the union does not also
	/// stretch to the world origin.
	/// </summary>
	private bool objectBoundsSet;
	/// <summary>
	/// Non-null once a showcase has started, until StartGame clears it.
	/// </summary>
	IEnumerator showCaseAnimationCoroutine;

	/// <summary>
	/// Init this controller.
	/// </summary>
	public void Init()
	{
		if(initialized)
		{
			return;
		}
		initialized = true;

		objectBounds = new Bounds();
		objectBoundsSet = false;
		objectivesDictionary = new Dictionary<string, List<GameObject>>();
		deployTiles = new List<SHTileModel>();

		// Markers without an ObjectiveIDMarker are left out of the dictionary and the bounds, but
		// the loop below still blacklists them.
		List<GameObject> objectivesInMap = new List<GameObject>(GameObject.FindGameObjectsWithTag("ObjectiveMarker"));
		// Objective meshes
		foreach(GameObject objectiveInMap in objectivesInMap)
		{
			ObjectiveIDMarker objectiveIDMarker = objectiveInMap.GetComponent<ObjectiveIDMarker>();
			if(! objectiveIDMarker)
			{
				continue;
			}
			string objectiveId = objectiveIDMarker.objectiveID;
			if(! objectivesDictionary.ContainsKey(objectiveIDMarker.objectiveID))
			{
				objectivesDictionary.Add(objectiveId, new List<GameObject>());
			}
			objectivesDictionary[objectiveId].Add(objectiveInMap);
			encapsulateBounds(objectiveInMap);
		}

		ViewManager.Instance.FlightsimMarkers.ShowMarkers(true);
		ViewManager.Instance.FlightsimMarkers.SetCurrentCamera(CameraManager.Instance.StrategicCamera.Camera);
		// Ensure we hide these debug markers
		foreach(GameObject objectiveInMap in objectivesInMap)
		{
			ViewManager.Instance.FlightsimMarkers.AddObjectiveBlackList(objectiveInMap);
		}

		// Deploy tiles
		foreach(DeployZoneEntity deployZone in SHModel.Instance.DeployZones)
		{
			deployTiles.AddRange(deployZone.Tiles);
		}
		foreach(SHTileModel tile in deployTiles)
		{
			if(GameManager.Instance.Grid.Model == null)
			{
				Debug.LogError("Game grid is null!");
				continue;
			}
			encapsulateBounds(new Bounds(tile.View.GetWorldCenter(), Vector3.zero));
		}

		Vector3 centerPos = objectBounds.center;
		
		// Camera
		CameraManager.Instance.SetActiveCamera(CameraType.STRATEGIC);
		CameraManager.Instance.StrategicCamera.AllowInput = true;
		
		// Force correct bounds with the farther zoom
		Camera camera = CameraManager.Instance.StrategicCamera.Camera;
		// Radius of a sphere around the bounds. For a size of (30, 0, 40), the magnitude is 50 and
		// the radius is 25.
		float radius = objectBounds.size.magnitude/2f;
		// Converts vertical FOV to horizontal FOV. At 60 degrees and a 16:9 aspect, tan(30°)·1.778
		// ≈ 1.026, and twice its arctangent gives about 91.5 degrees, so the narrower value of 60
		// is used.
		float horzFov = 2.0f * Mathf.Atan(Mathf.Tan(camera.fieldOfView* Mathf.Deg2Rad/2.0f) * camera.aspect)* Mathf.Rad2Deg;
		float fov = Mathf.Min(camera.fieldOfView, horzFov);
        // Distance at which that sphere fits the narrower FOV. With radius 25 and a FOV of 60
        // degrees, 25 / sin(30°) = 50.
        float dist = radius / (Mathf.Sin(fov* Mathf.Deg2Rad/2.0f));
        if(camera.orthographic)
		{
			// An orthographic camera uses the radius as its half-height instead of a distance.
			camera.orthographicSize = radius;
		}

		// Set camera up
		Bounds gameBounds = new Bounds();
 		foreach(SHTileModel tile in SHModel.Instance.Grid.Tiles)
		{
			if(GameManager.Instance.Grid.Model == null)
			{
				Debug.LogError("Game grid is null!");
				continue;
			}
			gameBounds.Encapsulate(tile.View.GetWorldCenter());
		}

		// Very critic, but works for this particular map
		float minZoom = 5;
		// Floors of 60 and 45 are applied. With dist 50, maxZoom is 60 and zoomDistance is 50.
		float maxZoom = Mathf.Max(dist, 60);
		float zoomDistance = Mathf.Max(dist, 45);
		
		CameraManager.Instance.SetCameraStartPos(centerPos);
		CameraManager.Instance.StrategicCamera.SetZoomBounds(minZoom, maxZoom);
		CameraManager.Instance.StrategicCamera.SetPanBounds(gameBounds);
		// Zoom takes a normalized value: (50 - 5) / (60 - 5) ≈ 0.82.
		CameraManager.Instance.StrategicCamera.Zoom((zoomDistance - minZoom)/(maxZoom - minZoom), true);

		IngameGUIManager.Instance.faction1Elements.Overview.SetActive(true);
		// Input stays off during the briefing. Update turns it back on when Insert is pressed.
		CameraManager.Instance.StrategicCamera.AllowInput = false;
	}
	

	public void StartShowCaseAnimation()
	{
		// Keeps a second call from starting a parallel briefing.
		if(showCaseAnimationCoroutine != null)
		{
			return;
		}
		showCaseAnimationCoroutine = ShowCaseAnimationCoroutine();
		StartCoroutine(showCaseAnimationCoroutine);
	}

	void OnEnable()
	{
		// Unity stops coroutines when the object is disabled. Restarting the stored enumerator
		// resumes it from its last yield. Before StartShowCaseAnimation runs, the field is null
		// and nothing happens.
		ContinueShowCaseAnimation();
	}

	public void ContinueShowCaseAnimation()
	{
		if(showCaseAnimationCoroutine == null)
		{
			return;
		}
		StartCoroutine(showCaseAnimationCoroutine);
	}

	private	void encapsulateBounds(GameObject go)
	{
		// Uses collider bounds when present, otherwise a zero-size point at the object's position.
		if(go.collider)
		{
			encapsulateBounds(go.collider.bounds);
		}
		else
		{
			encapsulateBounds(new Bounds(go.transform.position, Vector3.zero));
		}
	}

	private void encapsulateBounds(Bounds bounds)
	{
		if(!objectBoundsSet)
		{
			objectBounds = bounds;
			objectBoundsSet = true;
		}
		else
		{
			objectBounds.Encapsulate(bounds);
		}
	}

	void Update()
	{
		// Checked every frame, so the end-turn key skips the briefing at any point.
		if(cInput.GetKeyDown(GameKeys.EndTurn))
		{
			ConfirmButtonClicked();
		}

		if(Input.GetKeyDown(KeyCode.Insert))
		{
			CameraManager.Instance.StrategicCamera.AllowInput = true;
		}
	}

	[SerializeField]
	private AudioClip[]	acceptOrdersClips;
	[SerializeField]
	private AudioClip[]	deployhereClips;
	[SerializeField]
	private AudioClip[]	endBriefingClips;
	[SerializeField]
	private AudioClip[]	bulletPointClips;

	private IEnumerator ShowCaseAnimationCoroutine()
	{
		float startDelay = 0f;
		float startVOPadding = 0f;
		float endDelay = 0f;
		float showcaseIndicatorsDelay = 3f;
		float objectiveHeaderDelay = 2.5f;
		float objectiveInfoDelay = 3f;

		IngameGUIManager.Instance.ShowObjetivesList(true);
		ObjectivesList.Instance.ShowContents(false);
		ObjectivesList.Instance.ShowMissionInfo(true);
		ObjectivesList.Instance.ShowBriefingStartText(true);
		
		yield return new WaitForSeconds(startDelay);

		AudioClip clip = PlayRandom(acceptOrdersClips, AudioClipType.Voiceover);
		// The wait lasts for the chosen voiceover, or only the padding when no clip is configured.
		yield return new WaitForSeconds((clip != null ? clip.length : 0f) + startVOPadding);

		ObjectivesList.Instance.ShowBriefingStartText(false);
		if(ObjectivesList.Instance.HasRequirements)
		{
			ObjectivesList.Instance.ShowRequirements(true);
			PlayRandom(bulletPointClips);
			yield return new WaitForSeconds(objectiveHeaderDelay);
			
			ObjectivesList.Instance.ShowRequirementsText(true);
			PlayRandom(bulletPointClips);
			yield return new WaitForSeconds(objectiveInfoDelay);
		}
		
		if(ObjectivesList.Instance.ObjectiveHudItems.Count > 0)
		{
			ObjectivesList.Instance.ShowObjectivesHeader();
			PlayRandom(bulletPointClips);
			yield return new WaitForSeconds(objectiveHeaderDelay);
		}
		
		float delay = 0f;
		// Objectives
		foreach(ObjectiveHudItem objectiveHudItem in ObjectivesList.Instance.ObjectiveHudItems)
		{
			int index = objectiveHudItem.Data.Number;
			// Number 3 gives the dictionary key "3" and the list position 2 passed to
			// ShowObjective.
			string strIndex = string.Empty + index;
			ObjectivesList.Instance.ShowObjective(index-1);
			PlayRandom(bulletPointClips);
			// Objectives with markers wait showcaseIndicatorsDelay and then reset this to zero.
			// Objectives without markers wait objectiveInfoDelay. With the current values, both
			// paths pause 3 seconds.
			delay = objectiveInfoDelay;
			
			if(objectivesDictionary.ContainsKey(strIndex))
			{
				List<GameObject> objectivesList = objectivesDictionary[strIndex];
				foreach(GameObject objective in objectivesList)
				{
					GameObject lightObject = Instantiate(MapShowcaseLightPrefab) as GameObject;
					lightObject.transform.position = objective.transform.position;
					lightObjectsList.Add(lightObject);
					// We re-enable the debug markers
					ViewManager.Instance.FlightsimMarkers.RemoveObjectiveBlackList(objective);
				}
				yield return new WaitForSeconds(showcaseIndicatorsDelay);
				delay = 0f;
			}
			yield return new WaitForSeconds(delay);
		}
		
		ObjectivesList.Instance.ShowAdditionalInfoHeader(true);
		PlayRandom(bulletPointClips);
		yield return new WaitForSeconds(objectiveHeaderDelay);
		
		ObjectivesList.Instance.ShowAdditionalInfoText(true);
		PlayRandom(bulletPointClips);
		
		// Each deploy tile gets a light at its world center, in addition to the objective lights.
		foreach(SHTileModel deployTile in deployTiles)
		{
			Vector3 position =deployTile.View.GetWorldCenter();
			GameObject lightObject = Instantiate(MapShowcaseLightPrefab) as GameObject;
			lightObject.transform.position = position;
			lightObjectsList.Add(lightObject);
		}
		yield return new WaitForSeconds(showcaseIndicatorsDelay);

		yield return new WaitForSeconds(endDelay);
		PlayRandom(endBriefingClips, AudioClipType.Voiceover);
		ObjectivesList.Instance.ShowBriefingEndText(true);
	}

	void DestroyLights()
	{
		foreach(GameObject go in lightObjectsList)
		{
			Destroy(go);
		}
		lightObjectsList.Clear();
	}

	void StartGame()
	{
		// Clearing the enumerator afterwards keeps OnEnable from resuming a stopped briefing.
		StopAllCoroutines();
		DestroyLights();
		showCaseAnimationCoroutine = null;
		IngameGUIManager.Instance.Hide(true);
		
		//Initialize camera position
		ActionManager.Instance.PerformAction(new PlaceUnitAction(true));
		CameraManager.Instance.SetActiveCamera(CameraType.OVERVIEW);
		// The integer Random.Range excludes its upper bound, so the index runs from 0 to Count -
		// 1.
		SHTileModel randomTile = deployTiles[UnityEngine.Random.Range(0, deployTiles.Count)];
		Vector3 position = randomTile.View.GetWorldCenter();
		
		CameraManager.Instance.SetCameraStartPos(position);
		CameraManager.Instance.StrategicCamera.gameObject.SetActive(false);
		ObjectivesList.Instance.ShowContents(true);
		FadeScreenController.Instance.FadeIn();
		ViewManager.Instance.FlightsimMarkers.ResetCurrentCamera();
		ViewManager.Instance.FlightsimMarkers.ClearObjectiveBlackList();
	}

	void ConfirmButtonClicked()
	{
		StopAllCoroutines();
		// StartGame runs as the callback once the fade-out completes.
		FadeScreenController.Instance.FadeOutBlockInput(StartGame);
	}
	
	AudioClip PlayRandom(AudioClip[] audioClips, AudioClipType clipType = AudioClipType.Regular)
	{
		// A null result makes the caller's voiceover wait zero seconds.
		if(audioClips.Length == 0)
		{
			return null;
		}
		AudioClip audioClip = audioClips[UnityEngine.Random.Range(0, audioClips.Length)];
		AudioHandler.Instance.PlayAudio(audioClip, clipType);
		return audioClip;
	}
}
