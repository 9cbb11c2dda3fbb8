using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Screen markers that point at the mission objectives in the world. Objective markers register
/// here; black-listed ones are not shown (the map showcase reveals them one by one). The markers
/// are placed for the current camera, the main camera unless another is set.
/// </summary>
public class FlightsimMarkers : MonoBehaviour
{
	private readonly List<GameObject> objectiveMarkers = new List<GameObject>();
	private readonly List<GameObject> blackList = new List<GameObject>();
	private Camera currentCamera;
	private bool showMarkers = true;

	public void AddObjectiveMarker(GameObject marker)
	{
		if (!objectiveMarkers.Contains(marker))
			objectiveMarkers.Add(marker);
	}

	public void AddObjectiveBlackList(GameObject objective)
	{
		if (!blackList.Contains(objective))
			blackList.Add(objective);
	}

	public void RemoveObjectiveBlackList(GameObject objective)
	{
		blackList.Remove(objective);
	}

	public void ClearObjectiveBlackList()
	{
		blackList.Clear();
	}

	public void SetCurrentCamera(Camera camera)
	{
		currentCamera = camera;
	}

	public void ResetCurrentCamera()
	{
		currentCamera = null;
	}

	public void ShowMarkers(bool show)
	{
		showMarkers = show;
	}
}
