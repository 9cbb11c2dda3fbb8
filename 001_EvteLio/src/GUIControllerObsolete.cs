/// <summary>
/// The GUI controller of the older editor and menu widgets (scroll lists, text fields). Instance is
/// the one in the loaded scene.
/// </summary>
public class GUIControllerObsolete : GUIController
{
	public static GUIControllerObsolete Instance { get; private set; }

	void Awake()
	{
		Instance = this;
	}

	void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}
}
