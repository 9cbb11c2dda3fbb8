/*
 * Shows a modal list of units, fills a detail pane for the clicked one and hands it back when the
 * window closes. Open creates and centres the window and gives it the unit array, which Start
 * reads when it builds one row per unit. Each row's click reaches OnUnitSelected, which passes the
 * row's unit to selectUnit. OnOkClick checks that unit against SelectFilter again before closing
 * with it, and OnCancelClick closes with null.
 */
using System;
using UnityEngine;
using EvteLio.TXEditor.Units;
using EvteLio.Helpers;

public class SelectUnitDialog : MonoBehaviour
{
    public UISprite Icon;
    public UILabel NameLabel;
    public UILabel ClassLabel;
    public UILabel SquadLabel;
    public UILabel DescriptionLabel;

    public UIButton SelectBtn;
    public UITable ListContainer;

    /// <summary>
    /// Units that fail this filter are either left out of the list or shown dimmed, depending on
    /// ShowOnlySelectable.
    /// </summary>
    public SelectMode SelectFilter;

    public bool ShowOnlySelectable;

    public enum SelectMode { All, OnlyUnassigned, OnlyAssigned }

    public UIWidget[] DisablableWidgets;

    public Unit SelectedUnit;

    private Unit[] units;

    public static SelectUnitDialog Open(Unit[] units, TXPanel.ReturnDelegate returnEvent)
    {
        TXWindow p = (TXPanel.OpenPanel(GUIPrefabs.Instance.SpaceMarineUnitSelectorPrefab, returnEvent, true) as TXWindow);
        p.CenterOnScreen();
        SelectUnitDialog d = p.GetComponent<SelectUnitDialog>();

        // Start reads this array, so it must be set here, before Unity calls Start.
        d.units = units;

        return d;
    }

    void Start()
    {
        foreach (Unit u in units)
        {
            if (ShowOnlySelectable)
            {
                // Only mismatching units are skipped; with SelectMode.All every unit gets a row.
                if (u.SquadIndex > -1 && this.SelectFilter == SelectMode.OnlyUnassigned)
                    continue;
                else if (u.SquadIndex < 0 && this.SelectFilter == SelectMode.OnlyAssigned)
                    continue;
            }

            GameObject t = NGUITools.AddChild(ListContainer.gameObject, GUIPrefabs.Instance.TextListItem);
            TextListItem tli = t.GetComponent<TextListItem>();
            string name = u.NameKey;
            tli.Label.text = name;
            t.name = name;
            tli.EventHandler.target = this.gameObject;
            // The row calls this method by its name, so renaming OnUnitSelected breaks the row's
            // click.
            tli.EventHandler.functionName = "OnUnitSelected";
            
            tli.Target = u;

            // Mismatching units shown in the list get a label at half alpha.
            if (this.SelectFilter == SelectMode.OnlyUnassigned)
            {
                if (u.SquadIndex > -1)
                    tli.Label.color = new Color(1, 1, 1, 0.5f);
            }
            else if (this.SelectFilter == SelectMode.OnlyAssigned)
            {
                if (u.SquadIndex < 0)
                    tli.Label.color = new Color(1, 1, 1, 0.5f);
            }
        }

        ListContainer.Reposition();
        // The detail pane starts empty and the select button stays disabled until a row is
        // clicked.
        this.enableToggle(false);
    }

    /// <summary>
    /// Enables/disables the dialog widget's color.
    /// </summary>
    /// <param name="enable"></param>
    private void enableToggle(bool enable)
    {
        // Disabling clears the labels, dims the widgets and turns off the button. Enabling only
        // restores widget colours, so callers must refill the labels themselves.
        if (!enable)
        {
            NameLabel.text = string.Empty;
            ClassLabel.text = string.Empty;
            SquadLabel.text = string.Empty;
            DescriptionLabel.text = string.Empty;


            foreach (UIWidget w in this.DisablableWidgets)
                w.color = new Color(1, 1, 1, 0.5f);
            Icon.spriteName = "SMDisabled";

            EvteLio.Helpers.NGUIHelper.EnableButtonToggle(this.SelectBtn, false);
        }
        else
        {
            foreach (UIWidget w in this.DisablableWidgets)
                w.color = Color.white;
        }
    }

    public void OnUnitSelected(object sender)
    {
        TextListItem tli = (sender as GameObject).GetComponent<TextListItem>();
        this.selectUnit(tli.Target as Unit);
    }

    public void selectUnit(Unit unit)
    {
        this.SelectedUnit = unit;
        this.enableToggle(true);

        NameLabel.text = unit.NameKey;
        ClassLabel.text = unit.CharacterClass.ToString();
        // SquadIndex counts from zero and is shown from one: index 0 reads "Squad 1", and any
        // negative index means unassigned.
        if (unit.SquadIndex > -1)
            SquadLabel.text = "Squad " + (unit.SquadIndex + 1);
        else
            SquadLabel.text = "Unassigned";

        EvteLio.Helpers.NGUIHelper.EnableButtonToggle(this.SelectBtn, true);
        DescriptionLabel.text = unit.Description;
        Icon.spriteName = unit.Icon;
    }

    public void OnOkClick()
    {
        // Dimmed rows can still be selected, so the filter is checked here before the window
        // closes.
        if (this.SelectedUnit.SquadIndex > -1 && this.SelectFilter == SelectMode.OnlyUnassigned)
        {
            InfoDialog.Open("Selection wrong!", "You cannot select an already assigned unit!");
            return;
        }
        else if (this.SelectedUnit.SquadIndex < 0 && this.SelectFilter == SelectMode.OnlyAssigned)
        {
            InfoDialog.Open("Selection wrong!", "You cannot select an unassigned unit!");
            return;
        }

        this.GetComponent<TXWindow>().Close(this.SelectedUnit);
    }

    public void OnCancelClick()
    {
        this.GetComponent<TXWindow>().Close(null);
    }
}
