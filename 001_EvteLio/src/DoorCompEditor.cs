/*
 * Edits a door's three flags, open, jammed and destroyed, which are held in the inherited
 * currentState dictionary. Init copies each flag into its checkbox as both the current and the
 * default value. Each toggle handler flips its own flag, clears the flags that conflict with it,
 * enables or disables the other checkboxes, and commits with a message naming the change.
 */
using UnityEngine;

public class DoorCompEditor : ComponentEditorBase
{
    public CheckboxButton OpenedCheckBox;
    public CheckboxButton JammedCheckBox;
    public CheckboxButton DestroyedCheckBox;

    public override void Init()
    {
        OpenedCheckBox.Checked = OpenedCheckBox.DefaultChecked = (bool)currentState["Open"];
        JammedCheckBox.Checked = JammedCheckBox.DefaultChecked = (bool)currentState["Jammed"];
        DestroyedCheckBox.Checked = DestroyedCheckBox.DefaultChecked = (bool)currentState["Destroyed"];
    }

    public void OnToggleOpened()
    {
        // The new value is the stored flag negated, not read from the checkbox, so each call flips
        // it; e.g. Open false becomes true.
        bool isChecked = !(bool)currentState["Open"];
        currentState["Open"] = isChecked;

        // doors cannot be destroyed, jammed AND open:
        currentState["Jammed"] = false;
        currentState["Destroyed"] = false;

        if (isChecked)
        {
            // opened doors cannot be destroyed or jammed:
            JammedCheckBox.IsEnabled = false;
            DestroyedCheckBox.IsEnabled = false;
            CommitChanges("Door opened");
        }
        else
        {
            JammedCheckBox.IsEnabled = true;
            DestroyedCheckBox.IsEnabled = true;
            CommitChanges("Door closed");
        }
    }

    public void OnToggleJammed()
    {
        bool isChecked = !(bool)currentState["Jammed"];
        currentState["Jammed"] = isChecked;

        if (isChecked)
        {
            // jammed doors cannot be destroyed or open
            OpenedCheckBox.IsEnabled = false;
            DestroyedCheckBox.IsEnabled = false;
            currentState["Open"] = false;
            currentState["Destroyed"] = false;
            CommitChanges("Door jammed");
        }
        else
        {
            OpenedCheckBox.IsEnabled = true;
            DestroyedCheckBox.IsEnabled = true;
            // Unjamming clears Destroyed as well, while Open is left as it is.
            currentState["Destroyed"] = false;
            CommitChanges("Door unjammed");
        }
    }

    public void OnToggleDestroyed()
    {
        bool isChecked = !(bool)currentState["Destroyed"];
        currentState["Destroyed"] = isChecked;

        if (isChecked)
        {
            // destroyed doors cannot be open or jammed
            OpenedCheckBox.IsEnabled = false;
            JammedCheckBox.IsEnabled = false;
            currentState["Open"] = false;
            currentState["Jammed"] = false;
            CommitChanges("Door destroyed");
        }
        else
        {
            OpenedCheckBox.IsEnabled = true;
            JammedCheckBox.IsEnabled = true;
            CommitChanges("Door undestroyed");
        }
    }
}
