/*
 * Turns gamepad messages into board input: direction buttons either move the tile cursor or, while
 * a tile is held with a turn control shown, choose a facing. The activate button is split into a
 * press and a release. The press holds the tile to confirm, and the release then clicks it. The
 * press records holdTile and turnObject, which the direction and release handlers read, so a
 * release only clicks after an accepted press.
 */
using EvteLio.SpaceHulk.GUI;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;
using UnityEngine;

namespace EvteLio.SpaceHulk.GamePad
{
    public class GameBoardZone:IGamePadZone
    {
        /// <summary>
        /// Tile held by the last accepted activate press; null when no press is pending or the
        /// press was rejected.
        /// </summary>
        private GridTile holdTile;
        /// <summary>
        /// Plane of the turn control that appeared with the hold, or null; when set, release and
        /// direction input go to the turn control instead of the tile.
        /// </summary>
        private GameObject turnObject;

        public  GameBoardZone()
        {
        }

        /// <summary>
        /// True only while a press is pending and a turn control came up with it; DirectionButtons
        /// passes the two fields in.
        /// </summary>
        private bool HasTurnObject(GridTile holdTile, GameObject turnObject)
        {
            return (holdTile != null && turnObject != null);
        }

        /// <summary>
        /// Asks the turn control currently held by the view manager to map the angle to a turn type
        /// and select it; does nothing if no control is shown.
        /// </summary>
        private void TurnObjectSelectDirection(float angle)
        {
            TurnUnitObject turnObject = ViewManager.Instance.TurnObject;
            if (turnObject != null)
            {
                TurnType turnType = turnObject.GetTurnType(angle);
                turnObject.SelectDirection(turnType);
            }
        }


        private void TurnObjectSelectDirection(TurnType turnType)
        {
            TurnUnitObject turnObject = ViewManager.Instance.TurnObject;
            if (turnObject != null)
            {
                turnObject.SelectDirection(turnType);
            }
        }

        private void DirectionButtons(GUIMessages message)
        {
            // Angles run clockwise from up in degrees: Up keeps the default 0, Right is 90, Down
            // 180 and Left 270.
            float angle = 0;

            switch (message)
            {
                // left
                case GUIMessages.LeftButton: angle = 270; break;
                // right
                case GUIMessages.RightButton: angle = 90; break;
                // down
                case GUIMessages.DownButton: angle = 180; break;
            }

            // During a hold with a turn control, the angle picks a facing; otherwise it moves the
            // tile to confirm one step in that direction.
            if (HasTurnObject(holdTile, turnObject))
            {
                TurnObjectSelectDirection(angle);
            }
            else
            {
                ActionManager.Instance.NextTile(angle);
            }
        }

        private void ActivatePressedButton()
        {
            // With no tile to confirm there is nothing to hold, and the fields keep whatever the
            // last release left.
            if (ActionManager.Instance.TileToConfirm is null)
            {
                return;
            }

            // Looks the tile up on the grid by id, so the grid's own tile object is the one held.
            holdTile = GameManager.Instance.Grid.GetTile(ActionManager.Instance.TileToConfirm.Id);
            if (holdTile != null && ActionManager.Instance.CanUseTile(holdTile))
            {
                // The hold click may bring up a turn control, and the check below reads it
                // afterwards, so this order matters.
                GameInputHelper.Instance.TileSimpleClicked(holdTile, TileClickType.Hold);
                turnObject = null;
                if (ViewManager.Instance.TurnObject != null)
                {
                    turnObject = ViewManager.Instance.TurnObject.turnPlane;
                }
            }
            else
            {
                // Clearing here makes the following release do nothing.
                holdTile = null;
            }
        }

        private void ActivateReleasedButton()
        {
            // A release after a rejected or missing press only resets the fields.
            if (holdTile != null)
            {
                if (turnObject == null)
                {
                    GameInputHelper.Instance.TileSimpleClicked(holdTile, TileClickType.Click);
                }
                else
                {
                    GameInputHelper.Instance.ObjectClicked(turnObject, 0, TileClickType.Click);
                }
            }

            // Both fields are reset on every release so no hold carries over to the next press.
            holdTile = null;
            turnObject = null;
        }

        private void BackButton(bool pressed)
        {
        }

        /// <summary>
        /// Messages outside the direction, activate and back groups fall through and are ignored.
        /// </summary>
        public void OnHandle(GUIMessages message)
        {
            if (message == GUIMessages.LeftButton
                || message == GUIMessages.RightButton
                || message == GUIMessages.UpButton
                || message == GUIMessages.DownButton
                )
            {
                DirectionButtons(message);
            }
            else if (message == GUIMessages.ActivatePressedButton)
            {
                ActivatePressedButton();
            }
            else if (message == GUIMessages.ActivateReleasedButton)
            {
                ActivateReleasedButton();
            }
            else if (message == GUIMessages.BackPressedButton
                || message == GUIMessages.BackReleasedButton)
            {
                BackButton(message == GUIMessages.BackPressedButton);
            }
        }
    }
}
