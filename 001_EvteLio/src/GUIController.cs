using UnityEngine;

/// <summary>
/// Base of the GUI controllers: the screen shown, whether it is idle or switching screens, and the
/// camera the GUI is drawn with.
/// </summary>
public class GUIController : MonoBehaviour
{
	public enum States
	{
		Idle,
		Switching
	}

	/// <summary>
	/// Widgets take input only while the controller is Idle.
	/// </summary>
	public States State { get; set; }

	/// <summary>
	/// Widgets take input only while the screen they belong to is the current one; the scene sets
	/// the screen its controller starts on.
	/// </summary>
	[SerializeField]
	private GUIScreens currentScreen;

	public GUIScreens CurrentScreen
	{
		get { return currentScreen; }
		set { currentScreen = value; }
	}

	public Camera GUICamera;
}
