/*
 * Shows the reserve terminators on a fixed set of unit buttons. SortUnitButtons sorts WorldModel's
 * reserve list in place, first by class rank and then by name. It hands the units to buttons by
 * position, hides surplus buttons, and moves the Selected state to whichever button now holds the
 * previously selected unit. InitUnitButtons runs the sort and hides the whole screen when nothing
 * was assigned. UpdateSwapButtonState passes the selected unit to each button so the button can
 * show or hide its swap control.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using GarroTix.NetworkedCombatSystem.Model;
using Game.Model;

namespace EvteLio.SpaceHulk.GUI
{
    public class SquadLoadoutScreen : MonoBehaviour
    {
        [SerializeField]
        TerminatorUnitMenuButton[] UnitButtons;

        MenuButton lastHighlightButton;

        public void InitUnitButtons()
        {
            SortUnitButtons();
            // SortUnitButtons never clears a button's unit, so this tests whether the first button
            // has ever been given one.
            if (UnitButtons[0].GenUnit == null)
            {
                gameObject.SetActive(false);
            }
            else
            {
                gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Higher values sort first: Sergeant 10, Librarian 5, Apothecary 4, HeavyMarine 3,
        /// RangedMarine 2, and every other class 1.
        /// </summary>
        int GetUnitSortValue(GeneratedUnit unit)
        {
            if (unit.PlayerUnit.ClassID == UnitClassID.Sergeant)
            {
                return 10;
            }

            if (unit.PlayerUnit.ClassID == UnitClassID.Librarian)
            {
                return 5;
            }

            if (unit.PlayerUnit.ClassID == UnitClassID.Apothecary)
            {
                return 4;
            }

            if (unit.PlayerUnit.ClassID == UnitClassID.HeavyMarine)
            {
                return 3;
            }

            if (unit.PlayerUnit.ClassID == UnitClassID.RangedMarine)
            {
                return 2;
            }

            return 1;
        }

        public bool HasButton(TerminatorUnitMenuButton button)
        {
            return UnitButtons.Contains(button);
        }

        public TerminatorUnitMenuButton SortUnitButtons()
        {
            List<GeneratedUnit> reserveUnits = WorldModel.Instance.ReserveUnits;
            reserveUnits.Sort(delegate(GeneratedUnit unit1, GeneratedUnit unit2)
            {
                // Subtracting unit1 from unit2 gives a descending rank order. A Sergeant (10)
                // against a RangedMarine (2) yields 2 - 10 = -8, so the Sergeant comes first.
                // Equal ranks fall back to an ordinal, ascending name comparison.
                int diff = GetUnitSortValue(unit2) - GetUnitSortValue(unit1);
                if (diff == 0)
                {
                    return string.Compare(unit1.Name, unit2.Name, StringComparison.Ordinal);
                }
                return diff;
            });

            // The selected button and its unit are captured before the reassignment loop, because
            // SetTerminator overwrites GenUnit.
            TerminatorUnitMenuButton selectedButton = null;
            GeneratedUnit selectedUnit = null;
            for (int i = 0; i < UnitButtons.Length; ++i)
            {
                TerminatorUnitMenuButton button = UnitButtons[i];
                if (button.Menubutton.State == MenuButton.ButtonState.Selected)
                {
                    selectedButton = button;
                    selectedUnit = button.GenUnit;
                    break;
                }
            }
            for (int i = 0; i < UnitButtons.Length; ++i)
            {
                TerminatorUnitMenuButton button = UnitButtons[i];
                if (i >= reserveUnits.Count)
                {
                    button.gameObject.SetActive(false);
                }
                else
                {
                    button.gameObject.SetActive(true);

                    GeneratedUnit unit = reserveUnits[i];
                    button.SetTerminator(unit);

                    if (selectedButton != null)
                    {
                        if (button == selectedButton)
                        {
                            // The selected button now holds a different unit, so it loses its
                            // Selected state.
                            if (button.GenUnit != selectedUnit)
                            {
                                button.Menubutton.State = MenuButton.ButtonState.Active;
                            }
                        }
                        else if (button.GenUnit == selectedUnit)
                        {
                            // The previously selected unit moved to this button, so the selection
                            // follows it and selectedButton is updated for the return value.
                            selectedButton.Menubutton.State = MenuButton.ButtonState.Active;
                            button.Menubutton.State = MenuButton.ButtonState.Selected;
                            selectedButton = button;
                        }
                    }
                }
            }
            // Returns the button now holding the previously selected unit, or null when none was
            // selected. If that unit is no longer among the first UnitButtons.Length reserve
            // units, it returns the original button, left Active.
            return selectedButton;
        }

        public void UpdateSwapButtonState(GeneratedUnit selectedUnit)
        {
            foreach (TerminatorUnitMenuButton button in UnitButtons)
            {
                button.ToggleSwapButton(selectedUnit);
            }
        }
    }
}
