/*
 * Exposes the premade-units text asset through a singleton that is set in Awake and cleared on
 * destroy.
 */
using UnityEngine;

public class DataFileManager : MonoBehaviour
{	
	public static DataFileManager Instance { get; private set; }

	private void Awake()
	{
		Instance = this;
	}

	protected void OnDestroy()
	{
		Instance = null;
	}

    public TextAsset PremadeUnits;
}
