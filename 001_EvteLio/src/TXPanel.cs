using UnityEngine;

/// <summary>
/// Panel of the editor's UI framework. OpenPanel creates a panel from its prefab in the middle of
/// the screen and registers it with UIFrameworkManager, which stacks the panels and, for a modal
/// one, blocks the input to everything behind it. Closing a panel hands its result to the
/// ReturnDelegate given to OpenPanel.
/// </summary>
public class TXPanel : MonoBehaviour
{
    public delegate void ReturnDelegate(object result);

    [SerializeField]
    private bool modal;

    private ReturnDelegate returnEvent;

    public bool Modal
    {
        get { return modal; }
    }

    public static TXPanel OpenPanel(GameObject prefab, ReturnDelegate returnEvent, bool modal = false)
    {
        GameObject panelObject = NGUITools.AddChild(UIFrameworkManager.Instance.AnchorC.gameObject, prefab);
        TXPanel panel = panelObject.GetComponent<TXPanel>();
        panel.returnEvent = returnEvent;
        panel.modal = modal;
        UIFrameworkManager.Instance.RegisterPanel(panel);
        return panel;
    }

    /// <summary>
    /// Removes the panel and calls the return delegate with the result.
    /// </summary>
    public void Close(object result)
    {
        UIFrameworkManager.Instance.UnregisterPanel(this);
        Destroy(gameObject);
        if (returnEvent != null)
        {
            returnEvent(result);
        }
    }

    /// <summary>
    /// Clicking a panel brings it in front of the others.
    /// </summary>
    private void OnPress(bool isDown)
    {
        if (isDown)
        {
            UIFrameworkManager.Instance.BringPanelToFront(this);
        }
    }
}
