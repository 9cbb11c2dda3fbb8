using UnityEngine;

public class ToolsInfoText : MonoBehaviour
{
    public static ToolsInfoText Instance { get; private set; }

    void Awake()
    {
        // The last panel to wake wins.
        Instance = this;
    }

    UILabel label;

    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start()
    {
        label = GetComponent<UILabel>();
    }

    /// <summary>
    /// Calling this before Start runs leaves label null and throws.
    /// </summary>
    public void SetText(string text)
    {
        label.text = text;
    }

	protected void OnDestroy() {
		Instance = null;
	}
}
