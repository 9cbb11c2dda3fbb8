using UnityEngine;

/// <summary>
/// Editor tool button that shows an on/off state. IsDown is set by the owner from the state the
/// button stands for; a click only calls onClick with the button as sender.
/// </summary>
public class ToggleButton : MonoBehaviour
{
    [SerializeField]
    private UISprite downSprite;

    [SerializeField]
    private ForwardEvent onClick = new ForwardEvent();

    private bool isDown;

    public bool IsDown
    {
        get { return isDown; }
        set
        {
            isDown = value;
            if (downSprite != null)
            {
                downSprite.enabled = value;
            }
        }
    }

    private void OnClick()
    {
        onClick.Execute(this);
    }
}
