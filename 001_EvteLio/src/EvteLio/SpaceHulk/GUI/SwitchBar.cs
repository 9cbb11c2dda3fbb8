using System;
using UnityEngine;

namespace EvteLio.SpaceHulk.GUI
{
    /// <summary>
    /// Option selector: a label shows the current option, and the previous and next buttons step
    /// through the options, wrapping at both ends. A step by the player sets HasChanged and calls
    /// onChange with this bar as sender; setting the options or the index from code does neither.
    /// An inactive bar ignores its buttons.
    /// </summary>
    public class SwitchBar : MonoBehaviour
    {
        [SerializeField]
        private UILabel label;

        [SerializeField]
        private MenuButton previousButton;

        [SerializeField]
        private MenuButton nextButton;

        [SerializeField]
        private ForwardEvent onChange = new ForwardEvent();

        /// <summary>
        /// Bars whose options never change (e.g. the plasma colours) get them in the scene.
        /// </summary>
        [SerializeField]
        private string[] options = new string[0];
        private int currentIndex;
        private bool active = true;

        private void Awake()
        {
            UpdateLabel();
        }

        public bool HasChanged { get; private set; }

        public bool Active
        {
            get { return active; }
            set
            {
                active = value;
                MenuButton.ButtonState buttonState = active ? MenuButton.ButtonState.Active : MenuButton.ButtonState.Inactive;
                if (previousButton != null)
                {
                    previousButton.State = buttonState;
                }
                if (nextButton != null)
                {
                    nextButton.State = buttonState;
                }
                if (label != null)
                {
                    label.color = active ? MainMenuController.ColorButtonLabelNormal : MainMenuController.ColorButtonLabelInactive;
                }
            }
        }

        public void SetOptions(string[] newOptions, int selectedIndex = 0)
        {
            options = newOptions ?? new string[0];
            HasChanged = false;
            SetCurrentIndex(selectedIndex);
        }

        /// <summary>
        /// Selects the option with the given text, or the first one when there is none.
        /// </summary>
        public void SetOptions(string[] newOptions, string selectedOption)
        {
            SetOptions(newOptions, Math.Max(0, Array.IndexOf(newOptions, selectedOption)));
        }

        public void SetCurrentIndex(int index)
        {
            currentIndex = options.Length == 0 ? 0 : Mathf.Clamp(index, 0, options.Length - 1);
            UpdateLabel();
        }

        public int GetCurrentIndex()
        {
            return currentIndex;
        }

        /// <summary>
        /// Text of the current option; empty when there are no options.
        /// </summary>
        public string GetText()
        {
            return options.Length == 0 ? string.Empty : options[currentIndex];
        }

        public void ResetHasChanged()
        {
            HasChanged = false;
        }

        private void Step(int direction)
        {
            if (!active || options.Length == 0)
            {
                return;
            }
            currentIndex = (currentIndex + direction + options.Length) % options.Length;
            HasChanged = true;
            UpdateLabel();
            onChange.Execute(this);
        }

        private void UpdateLabel()
        {
            if (label != null)
            {
                label.text = GetText();
            }
        }

        private void OnButtonClicked(MonoBehaviour sender)
        {
            if (sender == previousButton)
            {
                Step(-1);
            }
            else if (sender == nextButton)
            {
                Step(1);
            }
        }
    }
}
