using UnityEngine;

/// <summary>
/// Editor panel with a title bar.
/// </summary>
public class TXWindow : TXPanel
{
    [SerializeField]
    private UILabel titleLabel;

    public string Title
    {
        get { return titleLabel.text; }
        set { titleLabel.text = value; }
    }

    /// <summary>
    /// Puts the window in the middle of the screen, keeping its depth.
    /// </summary>
    public void CenterOnScreen()
    {
        transform.localPosition = new Vector3(0f, 0f, transform.localPosition.z);
    }
}
