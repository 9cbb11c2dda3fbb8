/*
 * Shows the living units of the second faction one group at a time, where a group is either the
 * units in one lurk place or, under the id -1, the units without one. UpdateGUI reads the turn
 * controller's current unit, makes that unit's group the shown one, and fills the unit buttons,
 * icons and layout from it. Clicks and the previous/next buttons end in selectUnit, which performs
 * a SelectUnitAction and then calls UpdateGUI again. The tracked unit id and lurk tile id carry
 * over between redraws, so the heading, camera pan and selector change only when those ids change.
 */
namespace EvteLio.SpaceHulk.GUI
{
    #region USINGS

    using System;
    using System.Collections;
    using System.Collections.Generic;

    using GarroTix.Core;
    using GarroTix.NetworkedCombatSystem;
    using GarroTix.NetworkedCombatSystem.GameActions;
    using GarroTix.NetworkedCombatSystem.Model;

    using UnityEngine;

    #endregion

    public class GSUnitsPanel : Panel
    {
        #region Fields

        [SerializeField]
        private UnitButton[] unitButtons;

        [SerializeField]
        private GSCurrentUnitPanel currentUnitPanel;

        [SerializeField]
        private UILabel headingLabel;

        [SerializeField]
        private PrevNextButtons prevNextButtons;

        [SerializeField]
        private Transform topFrame;

        [SerializeField]
        private UILabel emptyLabel;

        [SerializeField]
        private GameObject lurkZoneSelector;

        /// <summary>
        /// Starts at -2 as the "nothing shown yet" mark; UpdateGUI pans the camera whenever the
        /// current unit's id differs from this value.
        /// </summary>
        private int currentUnitId = -2;

        /// <summary>
        /// -1 means the group of units without a lurk place, and any other value is a lurk place's
        /// tile id. The start value -2 is neither, so the first UpdateGUI always runs
        /// UpdateLurkZone, and OnEnable keeps the selector hidden.
        /// </summary>
        private int currentLurkPlaceTileId = -2;

        /// <summary>
        /// Next letter handed out by GetLurkZoneDisplayName to an unnamed lurk place; it only
        /// advances, so the first unnamed place shown gets A and the second gets B.
        /// </summary>
        private char nextLurkzoneLetter = 'A';

        #endregion

        #region Methods

        /// <summary>
        /// Walks a ring of positions: -1 (no lurk place) and 0..Length-1 (lurk places in dictionary
        /// value order). It selects the first living unit of the next group that has one. The loop
        /// runs Length+1 times, so every position, the current one last, is tried once; if all are
        /// empty nothing is selected. Example with three lurk places, current at index 2, going
        /// forward: 3 wraps to -1, then 0, 1, and finally 2.
        /// </summary>
        private void StepLurkZones(bool forward)
        {
            // Stays -1 when the current tile id matches no lurk place, so a panel showing the
            // no-lurk group, or nothing yet, starts the search from position -1.
            int currentIndex = -1;

            LurkPlace[] lurkPlaces = new LurkPlace[SHModel.Instance.GenestealerData.LurkPlaces.Count];
            SHModel.Instance.GenestealerData.LurkPlaces.Values.CopyTo(lurkPlaces, 0);

            for (int i = 0; i < lurkPlaces.Length; i++)
            {
                LurkPlace lurkPlace = lurkPlaces[i];
                if (lurkPlace.Entity.TileId == this.currentLurkPlaceTileId)
                {
                    currentIndex = i;
                    break;
                }
            }

            int nextLurkZoneId = this.currentLurkPlaceTileId;
            int nextIndex = currentIndex;

            ArrayList alienUnits = SHModel.Instance.GetAliveGameUnits(UnitFaction.Faction2);
            for (int i = 0; i <= lurkPlaces.Length; i++)
            {
                if (forward)
                {
                    nextIndex++;
                }
                else
                {
                    nextIndex--;
                }

                // Position Length wraps forward to -1 and -2 wraps back to the last lurk place, so
                // both directions also pass through the no-lurk group.
                if (nextIndex == lurkPlaces.Length)
                {
                    nextIndex = -1;
                }
                else if (nextIndex < -1)
                {
                    nextIndex = lurkPlaces.Length - 1;
                }

                if (nextIndex > -1)
                {
                    nextLurkZoneId = lurkPlaces[nextIndex].Entity.TileId;
                }
                else
                {
                    nextLurkZoneId = -1;
                }

                // The first living unit of the candidate group ends the method, whether or not
                // selectUnit then accepts it, so at most one selection is attempted.
                foreach (SHUnit unit in alienUnits)
                {
                    SHUnit alienUnit = GetActualUnit(unit);
                    if (alienUnit == null)
                    {
                        continue;
                    }

                    if (alienUnit.LurkPlace != null && alienUnit.LurkPlace.Entity.TileId == nextLurkZoneId)
                    {
                        selectUnit(alienUnit.Id);
                        return;
                    }
                    else if (alienUnit.LurkPlace == null && nextLurkZoneId == -1)
                    {
                        selectUnit(alienUnit.Id);
                        return;
                    }
                }
            }
        }


        /// <summary>
        /// Returns the first unit, in the model's order of living second-faction units, that sits
        /// in the lurk place with this tile id (or, for -1, has no lurk place); null if the group
        /// is empty.
        /// </summary>
        private SHUnit GetFirstUnitInLurkZone(int lurkZoneId)
        {
            ArrayList alienUnits = SHModel.Instance.GetAliveGameUnits(UnitFaction.Faction2);
            foreach (SHUnit unit in alienUnits)
            {
                SHUnit alienUnit = GetActualUnit(unit);
                if (alienUnit == null)
                {
                    continue;
                }

                if (alienUnit.LurkPlace != null && alienUnit.LurkPlace.Entity.TileId == lurkZoneId)
                {
                    return alienUnit;
                }
                else if (alienUnit.LurkPlace == null && lurkZoneId == -1)
                {
                    return alienUnit;
                }
            }

            return null;
        }

        /// <summary>
        /// Selection is ignored for units GetActualUnit drops, for units with an async event
        /// pending, and outside the three input states. Otherwise the action runs and the panel is
        /// redrawn at once, which switches the shown group to the new unit's.
        /// </summary>
        private void selectUnit(int unitId)
        {
            SHUnit unit = GetActualUnit(SHModel.Instance.GetUnit(unitId));
            if (unit == null)
            {
                return;
            }

            UnitManager uim = UnitManager.GetInstance(unit);
            if (uim.AsyncEvent != null)
            {
                return;
            }

            if (StateManager.State != GameStates.AIInput && StateManager.State != GameStates.UserInput
                && StateManager.State != GameStates.GameInput)
            {
                return;
            }

            ActionManager.Instance.PerformAction(new SelectUnitAction(unit, true));
            UpdateGUI();
        }

        /// <summary>
        /// Names are assigned on first display and written back into the entity, so a place keeps
        /// its letter; with localized prefix P the first place becomes "P A".
        /// </summary>
        private string GetLurkZoneDisplayName(LurkPlace lurkPlace)
        {
            if (string.IsNullOrEmpty(lurkPlace.Entity.DisplayName))
            {
                lurkPlace.Entity.DisplayName = Localizer.GetText("GAME_TEXT_UNITPANEL_GS_ENTRY") + " " + this.nextLurkzoneLetter;
                this.nextLurkzoneLetter++;
            }

              return lurkPlace.Entity.DisplayName;
        }


        /// <summary>
        /// For -1 the heading shows the active-units text and the selector is hidden. Otherwise the
        /// selector is shown and placed on the matching lurk place, whose name becomes the heading.
        /// If none matches, the selector stays shown and the heading keeps its old text.
        /// </summary>
        private void UpdateLurkZone()
        {
            global::Debug.Log(4, "UpdateLurkZone - UpdateLurkZone");
            if (currentLurkPlaceTileId == -1)
            {
                this.headingLabel.text = Localizer.GetText("GAME_TEXT_UNITPANEL_GS_ACTIVE");
                IngameGUIManager.SetActive(this.lurkZoneSelector, false);
            }
            else
            {
                global::Debug.Log(4, "UpdateLurkZone - start");
                IngameGUIManager.SetActive(this.lurkZoneSelector, true);
                LurkPlace[] lurkPlaces = new LurkPlace[SHModel.Instance.GenestealerData.LurkPlaces.Count];
                SHModel.Instance.GenestealerData.LurkPlaces.Values.CopyTo(lurkPlaces, 0);
                foreach (LurkPlace lurkPlace in lurkPlaces)
                {
                    if (lurkPlace.Entity.TileId == currentLurkPlaceTileId)
                    {
                        this.lurkZoneSelector.transform.localPosition = LurkZoneObject.GetLurkzonePosition(lurkPlace);
                        this.headingLabel.text = GetLurkZoneDisplayName(lurkPlace);
                        return;
                    }
                }
            }

            return;
        }

        /// <summary>
        /// Units without a lurk place are panned to by their SafeTile, lurking units by their lurk
        /// place's tile.
        /// </summary>
        private void PanToUnit(SHUnit unit)
        {
            if (unit.LurkPlace == null)
            {
                CameraManager.Instance.OverviewCamera.PanTo(
                    GameManager.Instance.Grid.GetTile(unit.SafeTile.Id).GetObjectPosition(), false);
            }
            else
            {
                CameraManager.Instance.OverviewCamera.PanTo(
                    GameManager.Instance.Grid.GetTile(unit.LurkPlace.Entity.TileId).GetObjectPosition(), false);
            }
        }

        /// <summary>
        /// Rebuilds the whole panel from the turn controller's current unit: it updates the tracked
        /// group, shows or hides the panel, fills buttons for that group, then shifts the frame for
        /// the rows used.
        /// </summary>
        public void UpdateGUI()
        {
            // With no usable current unit both panels are hidden and the tracked ids keep their
            // old values.
            SHUnit actualUnit = GetActualUnit(SHTurnController.Instance.GetCurrentUnit());
            if (actualUnit == null)
            {
                IngameGUIManager.SetActive(this.gameObject, false);
                IngameGUIManager.SetActive(this.currentUnitPanel.gameObject, false);
                return;
            }

            if (currentUnitId != actualUnit.Id)
            {
                currentUnitId = actualUnit.Id;
                this.PanToUnit(actualUnit);
            }

            // The shown group follows the current unit; UpdateLurkZone runs only when the group
            // actually changes, so heading and selector are not reset on every redraw.
            if (actualUnit.LurkPlace == null && this.currentLurkPlaceTileId != -1)
            {
                currentLurkPlaceTileId = -1;
                this.UpdateLurkZone();
            }
            else if (actualUnit.LurkPlace != null && actualUnit.LurkPlace.Entity.TileId != currentLurkPlaceTileId)
            {
                currentLurkPlaceTileId = actualUnit.LurkPlace.Entity.TileId;
                this.UpdateLurkZone();
            }

            // The panel is visible only while the current unit is not ActiveForTurn.
            IngameGUIManager.SetActive(this.gameObject, !actualUnit.ActiveForTurn);

            ArrayList alienUnits = SHModel.Instance.GetAliveGameUnits(UnitFaction.Faction2);
            int buttonIndex = 0;
            foreach (SHUnit unit in alienUnits)
            {
                SHUnit alienUnit = GetActualUnit(unit);
                if (alienUnit == null)
                {
                    continue;
                }

                // Skips units outside the shown group: for -1 only units without a lurk place
                // remain, for a tile id only units in that lurk place.
                if ((this.currentLurkPlaceTileId == -1 && alienUnit.LurkPlace != null) ||
                    (alienUnit.LurkPlace == null && this.currentLurkPlaceTileId != -1) ||
                    (alienUnit.LurkPlace != null && alienUnit.LurkPlace.Entity.TileId != currentLurkPlaceTileId))
                {
                    continue;
                }

                // Units beyond the number of buttons are not shown.
                if (buttonIndex >= this.unitButtons.Length)
                {
                    break;
                }

                UnitButton button = this.unitButtons[buttonIndex];

                // HideSpriteName is cleared for every game type except P2P, where the button keeps
                // its current value.
                if (SHModel.Instance.CurrentGameType != GameType.P2P)
                {
                    button.HideSpriteName = string.Empty;
                }

                // Blip icons are built from the capacity, e.g. capacity 3 gives "Blip3member", or
                // "Blip3member_lurk" when MustLurk is set. Classes with no icon here are skipped
                // without using up a button.
                if (alienUnit.ClassID == UnitClassID.Blip)
                {
                    if (!alienUnit.MustLurk)
                    {
                        button.Icon = "Blip" + alienUnit.BlipCapacity + "member";
                    }
                    else
                    {
                        button.Icon = "Blip" + alienUnit.BlipCapacity + "member_lurk";
                    }
                }
                else if (GenestealerHelper.IsGenestealer(alienUnit.ClassID))
                {
                    button.Icon = "GenestealerIcon";
                }
                else if (alienUnit.ClassID == UnitClassID.Broodlord)
                {
                    button.Icon = "BroodlordIcon";
                }
                else
                {
                    continue;
                }

                button.Visible = true;

                button.SetActionPoints(alienUnit.AP);
                button.extraTurn.enabled = alienUnit.HasFreeTurn;
                button.asyncIndicator.enabled = UnitManager.GetInstance(alienUnit).AsyncEvent != null;

                // Only the current unit's button is marked selected, and only then are the
                // current-unit panel shown and refreshed; if that unit got no button, the panel
                // keeps its previous state.
                if (alienUnit == actualUnit)
                {
                    button.Selected = true;
                    IngameGUIManager.SetActive(this.currentUnitPanel.gameObject, true);
                    this.currentUnitPanel.UpdateGUI();
                }
                else
                {
                    button.Selected = false;
                }

                // The unit id travels as text and is parsed back by OnUnitClicked.
                button.onReleased.Parameter = string.Empty + alienUnit.Id;
                // Buttons can't be used outside the UserInput state.
                button.Inactive = StateManager.State != GameStates.UserInput;

                buttonIndex++;
            }

            // The negated local y of the sixth button serves as one row's height, matching the
            // five buttons per row counted below, so the array needs at least six entries. rows =
            // ceil(n/5) - 1, but at least 1: 0 to 10 buttons give 1, 11 to 15 give 2, so the frame
            // grows only from a third row on.
            float buttonHeight = -this.unitButtons[5].transform.localPosition.y;
            int rows = Mathf.CeilToInt(buttonIndex / 5.0f) - 1;
            rows = Mathf.Max(rows, 1);
            float rowOffset = rows * buttonHeight;

            // Grid, heading, frame and prev/next buttons all shift by the same rowOffset, keeping
            // their spacing to each other.
            this.unitButtons[0].transform.parent.localPosition = new Vector3(47, 65 + rowOffset, 0);
            this.headingLabel.transform.localPosition = new Vector3(151, 118 + rowOffset, 0);

            this.topFrame.localPosition = new Vector3(151, 88 + rowOffset, 0);
            this.prevNextButtons.transform.localPosition = new Vector3(151, 111 + rowOffset, 0);

            this.emptyLabel.enabled = buttonIndex == 0;

            IngameGUIManager.SetActive(this.prevNextButtons.gameObject, StateManager.State == GameStates.UserInput);

            // Buttons not filled in this pass are hidden, so a smaller group leaves no stale
            // buttons from the previous redraw.
            for (int j = buttonIndex; j < this.unitButtons.Length; j++)
            {
                this.unitButtons[j].Visible = false;
            }
        }

        /// <summary>
        /// Selects the first living unit of the given group (-1 for units without a lurk place); an
        /// empty group changes nothing.
        /// </summary>
        public void SetCurrentLurkplace(int tileId)
        {
            SHUnit unit = GetFirstUnitInLurkZone(tileId);
            if (unit != null)
            {
                selectUnit(unit.Id);
            }
        }

        /// <summary>
        /// With the fresh addition of units being instant copied, we have to take a few steps extra to make sure we have initialized the correct copy of the unit
        /// to avoid a null error.
        /// </summary>
        /// <param name="unit"></param>
        /// <param name="valueIfNull"></param>
        /// <returns></returns>
        public static Vector3 GetPositionFromUnit(SHUnit unit, Vector3 valueIfNull)
        {
            // Lurking units give the world position of their lurk place's tile, others the
            // position of their view's transform; units dropped by GetActualUnit give valueIfNull.
            SHUnit actualSHUnit = GSUnitsPanel.GetActualUnit(unit);
            if (actualSHUnit == null)
            {
                return valueIfNull;
            }

            if (actualSHUnit.LurkPlace != null)
            {
                return GameManager.Instance.Grid.GetTile(unit.LurkPlace.Entity.TileId).GetObjectPosition();
            }
            else
            {
                return actualSHUnit.View.transform.position;
            }
        }

        /// <summary>
        /// Returns null for a null unit, a free unit without a lurk place, or a unit out of play;
        /// any other unit is returned unchanged, and callers treat null as "don't show or act on
        /// this unit".
        /// </summary>
        public static SHUnit GetActualUnit(SHUnit unit)
        {
            if (unit == null || (unit.IsFree() && unit.LurkPlace == null))
            {
                return null;
            }
            
            // we have a (a)panelUnit that is actually outdated and points it's view to a transform that does't exist. It has only been coppied
            // to the client, never /actually/ been added to map, but this method returns it none the less since it has lurkplace != null.
            if (unit.IsOutOfPlay())
            {
                return null;
            }

            return unit;
        }

        /// <summary>
        /// The parameter holds the unit id written when the button was filled in UpdateGUI.
        /// </summary>
        private void OnUnitClicked(ForwardEvent.SenderParameters parameters)
        {
            this.selectUnit(DataHelper.ParseInt(parameters.Parameter));
        }

        /// <summary>
        /// Previous and next buttons step backward and forward through the groups via
        /// StepLurkZones.
        /// </summary>
        private void PreviousGroupClicked(MonoBehaviour sender)
        {
            this.StepLurkZones(false);
        }

        private void NextGroupClicked(MonoBehaviour sender)
        {
            this.StepLurkZones(true);
        }

        /// <summary>
        /// The lurk zone selector is a separate object, so it is hidden explicitly along with the
        /// panel.
        /// </summary>
        private void OnDisable()
        {
            if (this.lurkZoneSelector != null)
            {
                IngameGUIManager.SetActive(this.lurkZoneSelector, false);
            }
        }

        private void OnEnable()
        {
            // Shown again only when a real lurk place is the shown group; for -1 or the starting
            // -2 it stays hidden.
            if (currentLurkPlaceTileId > -1)
            {
                IngameGUIManager.SetActive(this.lurkZoneSelector, true);
            }
        }
        #endregion
    }
}
