using EvteLio.MissionControlSystem;
using UnityEngine;

/// <summary>
/// Marks a scene object (tagged "ObjectiveMarker") as showing the objective objectiveID, and
/// registers it with the mission control manager.
/// </summary>
public class ObjectiveIDMarker : MonoBehaviour
{
	public string objectiveID;

	void Start()
	{
		MissionControlManager.Instance.RegisterObjectiveMarker(this);
	}
}
