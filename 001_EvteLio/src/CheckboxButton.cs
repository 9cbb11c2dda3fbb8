using UnityEngine;

/// <summary>
/// Check box of the editor's inspector panels. A click flips Checked and calls onChange with the
/// box as sender; DefaultChecked is the value the edited object had when the panel opened, and the
/// label shows in the changed colour while Checked differs from it. A disabled box ignores clicks
/// and is greyed out.
/// </summary>
public class CheckboxButton : MonoBehaviour
{
    [SerializeField]
    private UISprite checkmark;

    [SerializeField]
    private UILabel label;

    [SerializeField]
    private Color changedColor = Color.yellow;

    [SerializeField]
    private ForwardEvent onChange = new ForwardEvent();

    private bool isChecked;
    private bool defaultChecked;
    private bool isEnabled = true;

    public bool Checked
    {
        get { return isChecked; }
        set
        {
            isChecked = value;
            UpdateLook();
        }
    }

    public bool DefaultChecked
    {
        get { return defaultChecked; }
        set
        {
            defaultChecked = value;
            UpdateLook();
        }
    }

    public bool IsEnabled
    {
        get { return isEnabled; }
        set
        {
            isEnabled = value;
            UpdateLook();
        }
    }

    private void UpdateLook()
    {
        if (checkmark != null)
        {
            checkmark.enabled = isChecked;
            checkmark.alpha = isEnabled ? 1f : 0.4f;
        }
        if (label != null)
        {
            Color color = isChecked != defaultChecked ? changedColor : Color.white;
            color.a = isEnabled ? 1f : 0.4f;
            label.color = color;
        }
    }

    private void OnClick()
    {
        if (!isEnabled)
        {
            return;
        }
        Checked = !Checked;
        onChange.Execute(this);
    }
}
