using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Lists objects and lights to switch off on mobile devices.
/// </summary>
public class MobileObjectDisabler : MonoBehaviour {


	/// <summary>
	/// List of all Objects that will be disabled if this is a mobile device
	/// </summary>
	public List<GameObject>  objectsToDisable;
	public List<Light>  lightsToDisable;


}
