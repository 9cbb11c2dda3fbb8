/*
 * Singleton set in Awake and cleared on destroy; Test only writes a log line.
 */
using UnityEngine;

public class FilterViewManager : MonoBehaviour
{
	public static FilterViewManager Instance { get; private set; }

	private void Awake()
	{
		Instance = this;
	}

	public void Test(object test)
	{
		Debug.Log("HJKH");
	}

	protected void OnDestroy()
	{
		Instance = null;
	}
}
