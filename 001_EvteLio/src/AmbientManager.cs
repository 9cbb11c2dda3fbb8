using UnityEngine;

/// <summary>
/// The scene's ambient light: the cameras switch ambientColor (the overview camera has its own)
/// and ForceUpdate applies it at once; otherwise it fades there at fadeSpeed.
/// </summary>
public class AmbientManager : MonoBehaviour
{
	public Color ambientColor = new Color(0.2f, 0.2f, 0.2f, 1f);
	public Color overviewAmbientColor = new Color(0.35f, 0.35f, 0.35f, 1f);

	/// <summary>
	/// Share of the way to ambientColor covered per second.
	/// </summary>
	public float fadeSpeed = 2.0f;

	public static AmbientManager Instance { get; private set; }

	private void Awake()
	{
		Instance = this;
	}

	protected void OnDestroy()
	{
		if (Instance == this)
			Instance = null;
	}

	private void Update()
	{
		RenderSettings.ambientLight = Color.Lerp(RenderSettings.ambientLight, ambientColor, Mathf.Clamp01(fadeSpeed * Time.deltaTime));
	}

	public void ForceUpdate()
	{
		RenderSettings.ambientLight = ambientColor;
	}
}
