/*
 * A toggle widget: a click flips Checked, whose setter shows or hides the checkmark and recolors
 * the optional label with the main menu's selected or normal color, and onChange then forwards the
 * checkbox to a configured receiver.
 */
using UnityEngine;

namespace EvteLio.SpaceHulk.GUI
{
    public class Checkbox : MonoBehaviour
    {
        [SerializeField] private UISprite checkmark;
        [SerializeField] private UILabel label;
        [SerializeField] private ForwardEvent onChange;

        [SerializeField] private bool _checked;

        private void Start()
        {
            // Pushes the serialized starting value through the setter so the checkmark and label
            // match it from the first frame.
            Checked = _checked;
        }

        public bool Checked
        {
            get { return _checked; }
            set
            {
                _checked = value;
                checkmark.enabled = _checked;
                if (label != null)
                {
                    if (_checked)
                        label.color = MainMenuController.ColorButtonLabelSelected;
                    else
                        label.color = MainMenuController.ColorButtonLabelNormal;
                }
            }
        }

        public string Text
        {
            get { return label.text; }
            set { label.text = value; }
        }

        public UISprite Checkmark
        {
            get { return checkmark; }
        }

        private void OnClick()
        {
            if (!enabled)
            {
                return;
            }
            // Toggling before forwarding means the receiver already reads the new value.
            Checked = !Checked;
            onChange.Execute(this);
        }
    }
}
