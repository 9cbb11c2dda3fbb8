using UnityEngine;

/// <summary>
/// Shows that the AI is deciding (its object is active) from StartIndicating until the AI no
/// longer has the input.
/// </summary>
public class ThinkingIndicator : MonoBehaviour
{
	[SerializeField]
	private GameObject indicator;

	private static ThinkingIndicator instance;
	private static bool indicating;

	public static void StartIndicating()
	{
		indicating = true;
		if (instance != null)
			instance.Show(true);
	}

	public static void StopIndicating()
	{
		indicating = false;
		if (instance != null)
			instance.Show(false);
	}

	private void Awake()
	{
		instance = this;
		Show(indicating);
	}

	protected void OnDestroy()
	{
		if (instance == this)
			instance = null;
	}

	private void Update()
	{
		if (indicating && StateManager.State != GameStates.AIInput && StateManager.State != GameStates.BeforeAIInput && StateManager.State != GameStates.Processing)
			StopIndicating();
	}

	private void Show(bool show)
	{
		if (indicator != null)
			indicator.SetActive(show);
	}
}
