using UnityEngine;

/// <summary>
/// The script of a tutorial popup prefab (Resources Tutorials/&lt;LANG&gt;/&lt;platform|Default&gt;/&lt;key&gt;), which
/// TutorialManager puts in front of the HUD or the hub: its close button removes the popup and lets the manager
/// show the next queued one (CloseTutorial).
/// </summary>
public class TutorialPopup : MonoBehaviour
{
	private void OnCloseButtonPressed()
	{
		Destroy(gameObject);
		TutorialManager.Instance.CloseTutorial();
	}
}
