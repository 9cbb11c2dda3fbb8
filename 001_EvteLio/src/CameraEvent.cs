/*
 * Payload for camera messages: a unit plus optional source and target positions.
 */
using UnityEngine;
using GarroTix.NetworkedCombatSystem.Model;
using GarroTix.Core;

public class CameraEvent
{
	public Vector3? SourcePosition;
	public SHUnit Unit;
	public Vector3? TargetPosition;
	public bool IsMove;
	public bool SpecificSituationsAllowed;
}
