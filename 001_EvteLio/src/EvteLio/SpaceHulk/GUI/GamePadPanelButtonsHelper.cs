/*
 * Lets a gamepad move a highlight across a row of Buttons and an optional separate "down"
 * GameObject. Left and Right step through the row's visible, active buttons. Down moves the
 * highlight to the down button and Up returns it to the remembered row button.
 * ActivatePressedButton clicks whatever is highlighted. Row buttons are highlighted through
 * OnHover/OnTooltip, and the down button through a UICamera "OnHover" notification. The shared
 * state is selectedButton plus the selectedDownButton flag.
 */
using UnityEngine;
using EvteLio.SpaceHulk;

namespace EvteLio.SpaceHulk.GUI
{
    public class GamePadPanelButtonsHelper
    {
        Button[] buttons;
        GameObject downButton;

        /// <summary>
        /// Null before the first move, and again after stepping past either end of the row.
        /// </summary>
        Button selectedButton = null;
        /// <summary>
        /// True only while DownButton has moved the highlight onto the down button. It decides what
        /// ActivatePressedButton clicks.
        /// </summary>
        bool selectedDownButton = false;

        public GamePadPanelButtonsHelper(Button[] buttons, GameObject downButton = null)
        {
            this.buttons = buttons;
            this.downButton = downButton;
        }

        /// <summary>
        /// The first press selects the last usable button; later presses unhighlight the current
        /// one and step back. Example with A, B and C all usable: Left gives C, then B, then A,
        /// then null (returns false), and the next Left wraps to C again.
        /// </summary>
        public bool LeftButton()
        {
            if (selectedButton == null)
            {
                selectedButton = FindLastButton(buttons);
            }
            else if (selectedButton != null)
            {
                SelectButton(selectedButton, false);
                selectedButton = FindPrevButton(buttons, selectedButton);
            }

            // Control passes to the down button only when no row button is selected, the down
            // button is not already hovered, and no row button is usable.
            if (selectedButton == null && !ButtonDownHover(downButton) && !AnyButtonVisible(buttons))
                return DownButton();

            // Any highlight on the down button is cleared once the row takes the selection back.
            SelectButton(downButton, false);
            selectedDownButton = false;

            if (selectedButton != null)
                return SelectButton(selectedButton);

            return false;
        }

        /// <summary>
        /// Mirror of LeftButton, starting from the first usable button and stepping forward.
        /// </summary>
        public bool RightButton()
        {
            if (selectedButton == null)
            {
                selectedButton = FindFirstButton(buttons);
            }
            else if (selectedButton != null)
            {
                SelectButton(selectedButton, false);
                selectedButton = FindNextButton(buttons, selectedButton);
            }

            if (selectedButton == null && !ButtonDownHover(downButton) && !AnyButtonVisible(buttons))
                return DownButton();

            SelectButton(downButton, false);
            selectedDownButton = false;

            if (selectedButton != null)
                return SelectButton(selectedButton);

            return false;
        }

        /// <summary>
        /// If the down button is already hovered or is not active, this returns false and leaves
        /// the flag cleared. If there is no down button, SelectButton returns false, so the result
        /// is false as well.
        /// </summary>
        public bool DownButton()
        {
            selectedDownButton = false;
            if (downButton != null)
            {
                if (ButtonDownHover(downButton) || !ButtonDownActive(downButton))
                    return selectedDownButton;
            }

            if (SelectButton(downButton, true))
            {
                // The row button is unhighlighted before the down button's hover is sent again.
                SelectButton(selectedButton, false);
                SelectButton(downButton, true);
                selectedDownButton = true;
            }

            return selectedDownButton;
        }

        /// <summary>
        /// This returns false when the row has no usable button, or when no row button has been
        /// selected yet.
        /// </summary>
        public bool UpButton()
        {
            if (!AnyButtonVisible(buttons))
                return false;

            selectedDownButton = false;

            SelectButton(downButton, false);

            return SelectButton(selectedButton);
        }

        /// <summary>
        /// The down button is clicked by a SendMessage "OnClick". Otherwise the row button's
        /// onReleased runs, but only if that button is still active. The method returns false in
        /// every case.
        /// </summary>
        public bool ActivatePressedButton()
        {
            if (selectedDownButton && downButton != null)
            {
                downButton.SendMessage("OnClick");
            }
            else if (selectedButton != null && selectedButton.ButtonActive)
            {
                selectedButton.onReleased.Execute(selectedButton);
            }
            return false;
        }

        static bool SelectButton(Button button)
        {
            if (button == null)
                return false;

            SelectButton(button, true);
            return true;
        }

        static void SelectButton(Button button, bool selected)
        {
            if (button == null)
                return;

            button.OnHover(selected);
            button.OnTooltip(selected);
        }

        static bool SelectButton(GameObject button, bool selected)
        {
            if (button == null)
                return false;

            UICamera.Notify(button, "OnHover", selected);
            return true;
        }

        static bool AnyButtonVisible(Button[] buttons)
        {
            for (int i = 0; i < buttons.Length; i++)
            {
                if (buttons[i].Visible && buttons[i].ButtonActive)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// A LargeButton component takes precedence and is judged by Active and State. A plain
        /// Button must be visible, active and in the Hover view state. Without either component the
        /// result is false.
        /// </summary>
        static bool ButtonDownHover(GameObject downButton)
        {
            if (downButton == null)
                return false;

            var largeButton = downButton.GetComponent<LargeButton>();
            
            if (largeButton != null)
            {
                if (largeButton.Active && largeButton.State == Button.ButtonState.Hover)
                    return true;

                return false;
            }

            var button = downButton.GetComponent<Button>();

            if (button != null)
            {
                if (button.Visible && button.ButtonActive && button.ViewState == Button.ButtonState.Hover)
                    return true;

                return false;
            }

            return false;
        }

        /// <summary>
        /// Uses the same component precedence as ButtonDownHover, but checks only whether the
        /// button is usable, not whether it is hovered.
        /// </summary>
        static bool ButtonDownActive(GameObject downButton)
        {
            if (downButton == null)
                return false;

            var largeButton = downButton.GetComponent<LargeButton>();

            if (largeButton != null)
            {
                if (largeButton.Active)
                    return true;

                return false;
            }

            var button = downButton.GetComponent<Button>();

            if (button != null)
            {
                if (button.Visible && button.ButtonActive)
                    return true;

                return false;
            }

            return false;
        }

        static Button FindFirstButton(Button[] buttons)
        {
            for (int i = 0; i < buttons.Length; i++)
            {
                if (buttons[i].Visible && buttons[i].ButtonActive)
                    return buttons[i];
            }
            return null;
        }

        static Button FindLastButton(Button[] buttons)
        {
            for (int i = buttons.Length - 1; i >= 0; i--)
            {
                if (buttons[i].Visible && buttons[i].ButtonActive)
                    return buttons[i];
            }
            return null;
        }

        /// <summary>
        /// Unusable buttons are skipped. After currentButton is passed, the next usable button is
        /// returned. The result is null when currentButton is the last usable button or is not a
        /// usable button in the array.
        /// </summary>
        static Button FindNextButton(Button[] buttons, Button currentButton)
        {
            bool next = false;
            for (int i = 0; i < buttons.Length; i++)
            {
                if (buttons[i].Visible && buttons[i].ButtonActive)
                {
                    if (buttons[i] == currentButton)
                        next = true;
                    else if (next && buttons[i] != currentButton)
                        return buttons[i];
                }
            }
            return null;
        }

        static Button FindPrevButton (Button[] buttons, Button currentButton)
        {
            bool next = false;
            for (int i = buttons.Length - 1; i >= 0; i--)
            {
                if (buttons[i].Visible && buttons[i].ButtonActive)
                {
                    if (buttons[i] == currentButton)
                        next = true;
                    else if (next && buttons[i] != currentButton)
                        return buttons[i];
                }
            }
            return null;
        }
    }
}
