using UnityEngine;

/// <summary>
/// Plays the visual effects units trigger from animation events (UnitVFXController): the effect
/// "unit@name" is the prefab "CombatVFX/&lt;unit&gt;/&lt;name&gt;" put at the unit, parented
/// to it or left in place. Melee field effects can be switched off for a while.
/// </summary>
public class CombatVFXModule : MonoBehaviour
{
	public static readonly string CombatVFXLocation = "CombatVFX/";

	/// <summary>
	/// Seconds an effect stays.
	/// </summary>
	public float vfxLifetime = 3.0f;

	public static CombatVFXModule Instance { get; private set; }

	/// <summary>
	/// False while the melee weapons' field effects must not show (e.g. the Narthecium's use).
	/// </summary>
	public bool MeleeFieldVfxEnabled { get; set; }

	private void Awake()
	{
		Instance = this;
		MeleeFieldVfxEnabled = true;
	}

	protected void OnDestroy()
	{
		if (Instance == this)
			Instance = null;
	}

	public void PlayVFX(GameObject source, string eventName, string unitType, string vfxName, bool parentToTheObject)
	{
		if (!MeleeFieldVfxEnabled && vfxName.Contains("Field"))
			return;
		GameObject prefab = Resources.Load(CombatVFXLocation + unitType + "/" + vfxName) as GameObject;
		if (prefab == null)
		{
			Debug.LogWarning("No combat VFX for " + eventName);
			return;
		}
		GameObject fx = Instantiate(prefab) as GameObject;
		fx.transform.position = source.transform.position;
		fx.transform.rotation = source.transform.rotation;
		if (parentToTheObject)
			fx.transform.parent = source.transform;
		Destroy(fx, vfxLifetime);
	}
}
