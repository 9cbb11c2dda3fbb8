/*
 * Lets the player pick a facing for a unit on a tile and shows what that turn costs in AP.
 * UpdateObjects places and orients the picker, shows the model for the current player's faction,
 * and hides the turn arrows the remaining AP cannot pay for. After that, Update casts a ray from
 * the mouse each frame onto turnPlane and turns the hit point into a TurnType by its angle.
 * SelectDirection then lights and highlights that arrow, rotates the preview unit, stores turnType
 * and refreshes the cost through UpdateAP. Blink stops the mouse following until the next
 * UpdateObjects, and ActivateClickMode switches to a mode where all arrows stay lit and only the
 * highlight moves.
 */
using System.Collections;
using System.Collections.Generic;
using GarroTix.NetworkedCombatSystem.Model;
using GarroTix.NetworkedCombatSystem.Model.Phases;
using GarroTix.NetworkedCombatSystem;
using UnityEngine;
using EvteLio.SpaceHulk.GUI;
using EvteLio;

public class TurnUnitObject : MonoBehaviour
{
    public GameObject forward;
    public GameObject turnLeft;
    public GameObject turnRight;
    public GameObject turn180;
    public GameObject cancel;
    public GameObject unitObj;
    public GameObject terminatorObj;
    public GameObject gsObj;
    public GameObject turnPlane;
    public TileInfoView tileInfo;

    public Material highlightMaterial;
    public Material activeMaterial;
    public Material inactiveMaterial;

    /// <summary>
    /// Set to true by UpdateObjects and cleared by SelectArrows and SelectDirection, so it stays
    /// true until a direction is picked or click mode starts.
    /// </summary>
    bool selfHit = true;
    /// <summary>
    /// Update only casts rays while this is true; UpdateObjects turns it on and Blink turns it off.
    /// </summary>
    bool mouseFollow;
    /// <summary>
    /// The free-turn flag passed to UpdateObjects; UpdateAP uses it only in move mode and reads
    /// unit.HasFreeTurn otherwise.
    /// </summary>
    bool hasFreeTurn;
    /// <summary>
    /// Cached by UpdateObjects. While false, no arrow is hidden for AP and UpdateAP hides the cost
    /// display.
    /// </summary>
    bool gamePhase;

    public bool SelfHit
    {
        get
        {
            return this.selfHit;
        }
    }

    bool moveMode;

    public bool MoveMode
    {
        get
        {
            return this.moveMode;
        }
    }

    bool turnDirectionSelected;

    public bool TurnDirectionSelected
    {
        get
        {
            return turnDirectionSelected;
        }
    }

    SHUnit unit;

    /// <summary>
    /// The facing the picker is drawn in; None falls back to the unit's own Direction.
    /// </summary>
    UnitDirections tileDir;
    public bool ClickMode
    {
        get;
        private set;
    }


    /// <summary>
    /// AP already committed to the move. UpdateAP starts its total from this, and UpdateObjects
    /// subtracts it from unit.AP to get what is left for turning.
    /// </summary>
    int apToMove;

    TurnType turnType;

    /// <summary>
    /// The unit turn_left, straigh or turn_right option
    /// </summary>
    public TurnType TurnType
    {
        get
        {
            return turnType;
        }
    }
    GUIFromWorldspaceCost costSprite;

    /// <summary>
    /// While false, a Faction1 player sees terminatorObj; setting it true hides that model as well.
    /// </summary>
    bool DISABLETERMINATOR = false;

    public void UpdateObjects(SHTileModel tile, UnitDirections tileDir, SHUnit unit, bool moveMode, int apToMove, bool hasFreeTurn)
    {
        this.moveMode = moveMode;
        cancel.SetActive(false);
        tileInfo.gameObject.SetActive(false);
        this.unit = unit;
        selfHit = true;

        this.hasFreeTurn = hasFreeTurn;

        turnType = TurnType.None;

        this.tileDir = tileDir;

        gamePhase = SHModel.Instance.IsPhase<GamePhase>();

        this.apToMove = apToMove;


        terminatorObj.SetActive(false);

        ClickMode = false;

        // The current player's faction picks the preview model: Faction1 gets terminatorObj, and
        // any other faction gets gsObj.
        if(SHTurnController.Instance.GetCurrentPlayer().Faction == UnitFaction.Faction1)
        {
            gsObj.SetActive(false);
            if (!DISABLETERMINATOR)
                terminatorObj.SetActive(true);
        }
        else
        {
            gsObj.SetActive(true);
            terminatorObj.SetActive(false);
        }

        if (this.tileDir == UnitDirections.None)
            this.tileDir = unit.Direction;

        transform.position = GameManager.Instance.Grid.GetTile(tile.Id).GetObjectPosition();
        // The picker is rotated to the facing, so transform.forward, right and the arrows below
        // all follow that facing.
        transform.localEulerAngles = Vector3.up * ViewHelper.GetViewAngle(TileModel.GetDirectionAngle(this.tileDir));

        // tileCost is the AP left for turning. For example, unit.AP 4 with apToMove 3 in move mode
        // leaves 1.
        int tileCost = unit.AP;

        if (moveMode)
        {
            tileCost = unit.AP - apToMove;
        }

        DeselectArrows();
        unitObj.SetActive(true);
        turnLeft.SetActive(true);
        turn180.SetActive(true);
        turnRight.SetActive(true);

        // Outside the game phase all three turn arrows stay enabled.
        if (gamePhase)
        {
            // Faction1 pays 2 AP for a 180 turn and 1 AP for a side turn. With tileCost 1 the 180
            // arrow is hidden and left and right stay.
            if (unit.Faction == UnitFaction.Faction1)
            {
                if (tileCost < 2)
                {
                    turn180.SetActive(false);
                }

                if (tileCost < 1)
                {
                    turnLeft.SetActive(false);
                    turnRight.SetActive(false);
                }
            }
            else
            {

                // Other factions pay 1 AP for any turn, but a free turn keeps the side arrows at 0
                // AP; the 180 arrow still needs 1.
                if (tileCost < 1)
                {
                    turn180.SetActive(false);
                }

                if (tileCost < 1 && !hasFreeTurn)
                {
                    turnLeft.SetActive(false);
                    turnRight.SetActive(false);
                }
            }
        }

        // Mouse following starts only after the arrows are reset and filtered, so Update never
        // selects against stale state.
        mouseFollow = true;

    }

    [SerializeField]
    float hitAngle = 45.0f;

    [SerializeField]
    float highlightScaleAmount = 2.0f;
    

    /// <summary>
    /// Stops mouse following so Update can't move the highlight while the arrow flashes. None maps
    /// to the forward arrow. Three cycles of 0.0625 s inactive and 0.0625 s active take 0.375 s and
    /// end on the active material.
    /// </summary>
    public IEnumerator Blink(TurnType turnType)
    {
        mouseFollow = false;
        GameObject blinkObj = null;

        if (turnType == TurnType.None)
            blinkObj = forward;
        else if (turnType == TurnType.Left)
        {
            blinkObj = turnLeft;
        }
        else if (turnType == TurnType.Right)
        {
            blinkObj = turnRight;
        }
        else if (turnType == TurnType.Turn180)
        {
            blinkObj = turn180;
        }

        cancel.SetActive(false);
        tileInfo.gameObject.SetActive(false);
        // blink three times
        for (int i = 0; i < 3; i++)
        {
            blinkObj.renderer.material = inactiveMaterial;
            yield return new WaitForSeconds(0.0625f);
            blinkObj.renderer.material = activeMaterial;
            yield return new WaitForSeconds(0.0625f);

        }
    }
    /// <summary>
    /// Captured in Awake from the forward arrow and used as the reset scale for all four arrows.
    /// </summary>
    Vector3 arrowStartLocalScale;

    void Awake()
    {
        arrowStartLocalScale = forward.transform.localScale;
    }

    GameObject lastHighlight;

    void Update()
    {

        if (!mouseFollow)
        {
            return;
        }

        // Outside the UserInput state the picker ignores the mouse.
        if (StateManager.State != GameStates.UserInput)
        {
            return;
        }

        // In gamepad mode this mouse ray is skipped.
        if (!InputManager.Instance.GamePadMode)
        {
            // Set the Ray    
            Ray ray = CameraManager.Instance.GetActiveCamera().ScreenPointToRay(Input.mousePosition);

            RaycastHit hit;

            // The mask limits the ray to the SceneUI layer. Only a hit on turnPlane selects a direction.
            if (Physics.Raycast(ray, out hit, float.PositiveInfinity, 1 << (int)GameLayers.SceneUI))
            {
                GameObject go = hit.collider.gameObject;
                if (go == turnPlane)
                {
                    SelectDirection(hit.point);
                    return;
                }
            }
        }

    }


    void RemoveAP()
    {
        if (costSprite != null)
            costSprite.Remove();

        tileInfo.gameObject.SetActive(false);
        tileInfo.CancelDisplay();
    }

    void UpdateAP(TurnType turnType)
    {
        // The cost shown is apToMove plus the turn's own cost. For example, Faction1 with apToMove
        // 2 choosing Turn180 shows 4.
        int newAP = apToMove;

        bool show = false;

        if (gamePhase)
        {
            if (unit.Faction == UnitFaction.Faction1)
            {
                if (turnType == TurnType.Left || turnType == TurnType.Right)
                {
                    newAP += 1;
                    show = true;
                }
                else if (turnType == TurnType.Turn180)
                {
                    newAP += 2;
                    show = true;
                }
                else if (turnType == TurnType.None)
                {
                    show = true;
                }
                else if (turnType == TurnType.Forward)
                {
                    show = true;
                }
            }
            else
            {
                // For other factions, a side turn is free when the free-turn flag holds; outside
                // move mode that flag is unit.HasFreeTurn, in move mode it is hasFreeTurn. A 180
                // turn costs 1 either way.
                show = true;
                if (turnType != TurnType.None && turnType != TurnType.Forward)
                {
                    if (!moveMode)
                    {
                        if (turnType == TurnType.Turn180 || !unit.HasFreeTurn)
                        {
                            newAP += 1;
                        }

                    }
                    else if (turnType == TurnType.Turn180 || !hasFreeTurn)
                    {
                        newAP += 1;
                    }
                }
            }
        }

        if (!show)
        {
            tileInfo.gameObject.SetActive(false);
            return;
        }

        tileInfo.gameObject.SetActive(true);
        // Sets the world rotation to zero, whatever way this object is turned.
        tileInfo.transform.eulerAngles = Vector3.zero;

        int freeAP, restAP;
        ViewHelper.GetSplitCost(unit, newAP, out freeAP, out restAP);

        tileInfo.UpdateDisplay(unit, null, null, TileInfoView.TileInfoMode.Move, newAP);
    }

    void DeselectArrows()
    {
        // HideHighlight at the end passes None, which ShowHighlight maps to the forward arrow, so
        // afterwards the forward arrow carries the highlight material and scale.
        forward.renderer.material = inactiveMaterial;
        turnLeft.renderer.material = inactiveMaterial;
        turnRight.renderer.material = inactiveMaterial;
        turn180.renderer.material = inactiveMaterial;
        forward.transform.localScale = arrowStartLocalScale;
        turnLeft.transform.localScale = arrowStartLocalScale;
        turnRight.transform.localScale = arrowStartLocalScale;
        turn180.transform.localScale = arrowStartLocalScale;
        turnType = TurnType.None;
        turnDirectionSelected = false;

        if (unitObj.activeSelf)
        {
            unitObj.transform.localEulerAngles = Vector3.zero;
        }

        HideHighlight();
    }
    void SelectArrows()
    {
        // Works like DeselectArrows but leaves every arrow in the active material and also clears
        // selfHit.
        forward.renderer.material = activeMaterial;
        turnLeft.renderer.material = activeMaterial;
        turnRight.renderer.material = activeMaterial;
        turn180.renderer.material = activeMaterial;
        forward.transform.localScale = arrowStartLocalScale;
        turnLeft.transform.localScale = arrowStartLocalScale;
        turnRight.transform.localScale = arrowStartLocalScale;
        turn180.transform.localScale = arrowStartLocalScale;
        turnType = TurnType.None;


        selfHit = false;
        turnDirectionSelected = false;
        if (unitObj.activeSelf)
        {
            unitObj.transform.localEulerAngles = Vector3.zero;
        }

        HideHighlight();
    }

    public void ActivateClickMode()
    {
        // With ClickMode set, SelectDirection skips ShowArrow, so all arrows stay active and the
        // previous highlight returns to active rather than inactive.
        ClickMode = true;
        SelectArrows();
        ShowHighlight(TurnType.Forward, true);
    }


    public TurnType GetTurnType(float angle)
    {
        
        // The angle is not read; every call returns None.
        return TurnType.None;
    }
    public void SelectDirection(TurnType turnType)
    {

        if (!unitObj.activeSelf)
        {
            unitObj.SetActive(true);
        }

        if (cancel.activeSelf)
        {
            cancel.SetActive(false);
        }

        selfHit = false;
        // The preview is reset first, so picking a disabled arrow leaves the unit facing forward.
        unitObj.transform.localEulerAngles = Vector3.zero;

        if (!ClickMode)
            ShowArrow(turnType);

        // This passes the argument, so the highlight is the turn requested by this call.
        ShowHighlight(turnType, ClickMode);

        // None returns after the highlight without setting turnDirectionSelected or changing the
        // cost display.
        if (turnType == TurnType.None)
        {
            return;
        }

        if (turnType == TurnType.Forward)
        {
            if (forward.activeSelf)
            {
                // Going straight is stored as None, meaning no turn. UpdateAP still gets Forward,
                // the parameter that shadows the field, and adds no turn cost.
                this.turnType = TurnType.None;
                UpdateAP(turnType);
            }
            // turnDirectionSelected is set even when the arrow is disabled; turnType and the
            // preview then stay as they were reset above.
            turnDirectionSelected = true;
        }
        else if (turnType == TurnType.Left)
        {
            if (turnLeft.activeSelf)
            {
                this.turnType = TurnType.Left;
                UpdateAP(turnType);
                if (unitObj.activeSelf)
                {
                    unitObj.transform.localEulerAngles = Vector3.up * -90;
                }
            }
            turnDirectionSelected = true;
        }
        else if (turnType == TurnType.Right)
        {
            if (turnRight.activeSelf)
            {
                this.turnType = TurnType.Right;
                UpdateAP(turnType);
                if (unitObj.activeSelf)
                {
                    unitObj.transform.localEulerAngles = Vector3.up * 90;
                }
            }
            turnDirectionSelected = true;
        }
        else if (turnType == TurnType.Turn180)
        {
            if (turn180.activeSelf)
            {
                this.turnType = TurnType.Turn180;
                UpdateAP(turnType);
                if (unitObj.activeSelf)
                {
                    unitObj.transform.localEulerAngles = Vector3.up * 180;
                }
            }
            turnDirectionSelected = true;
        }
    }

    private void SelectDirection(Vector3 hitPoint)
    {
        // Hits within 1 unit of the centre count as forward. Otherwise the flattened direction is
        // checked against each axis in turn, and each check needs an angle strictly below
        // hitAngle.
        hitPoint.y = 0;

        float dist = Vector3.Distance(hitPoint, transform.position);

        if (dist < 1.0f)
        {
            SelectDirection(TurnType.Forward);
            return;
        }

        hitPoint.y = 0;
        var dir = hitPoint - transform.position;

        var angleForward = Vector3.Angle(dir, transform.forward);

        // For example, with hitAngle 45, a point 60° to the right gives forward 60 and left 120,
        // then right 30, which picks Right if that arrow is enabled.
        if (angleForward < hitAngle)
        {
            SelectDirection(TurnType.Forward);
            return;
        }

        var angleLeft = Vector3.Angle(dir, -transform.right);

        if (angleLeft < hitAngle && turnLeft.activeSelf)
        {
            SelectDirection(TurnType.Left);
            return;
        }

        var angleRight = Vector3.Angle(dir, transform.right);

        if (angleRight < hitAngle && turnRight.activeSelf)
        {
            SelectDirection(TurnType.Right);
            return;
        }

        var angleBackward = Vector3.Angle(dir, -transform.forward);

        if (angleBackward < hitAngle && turn180.activeSelf)
        {
            SelectDirection(TurnType.Turn180);
            return;
        }

        // Disabled arrows, and angles of exactly hitAngle or more on every axis, fall back to
        // forward.
        SelectDirection(TurnType.Forward);
        return;
    }

    public void ShowArrow(TurnType turnType)
    {
        // All arrows are deselected first, so at most one arrow ends up in the active material;
        // the chosen one only if it is enabled.
        DeselectArrows();

        if (turnType == TurnType.Forward)
        {
            if (forward.activeSelf)
            {
                forward.renderer.material = activeMaterial;
            }
        }
        else if (turnType == TurnType.Left)
        {
            if (turnLeft.activeSelf)
            {
                turnLeft.renderer.material = activeMaterial;
            }
        }
        else if (turnType == TurnType.Right)
        {
            if (turnRight.activeSelf)
            {
                turnRight.renderer.material = activeMaterial;
            }
        }
        else if (turnType == TurnType.Turn180)
        {
            if (turn180.activeSelf)
            {
                turn180.renderer.material = activeMaterial;
            }
        }
    }

    /// <summary>
    /// The previous highlight gets its scale back and the active or inactive material as
    /// keepLastHighlightActive says. Then the new arrow gets the highlight material and is scaled
    /// by highlightScaleAmount.
    /// </summary>
    private void ShowHighlight(TurnType turnType, bool keepLastHighlightActive)
    {
        GameObject highlightObj = null;

        if (turnType == TurnType.Forward || turnType == TurnType.None)
        {
            highlightObj = forward;
        }
        else if (turnType == TurnType.Left)
        {
            highlightObj = turnLeft;
        }
        else if (turnType == TurnType.Right)
        {
            highlightObj = turnRight;
        }
        else if (turnType == TurnType.Turn180)
        {
            highlightObj = turn180;
        }

        if (lastHighlight != null)
        {
            if (highlightObj == null || lastHighlight != highlightObj)
            {

                // A previous highlight that is disabled keeps its look, and lastHighlight is then
                // overwritten below.
                if (lastHighlight.activeSelf)
                {
                    lastHighlight.renderer.material = keepLastHighlightActive ? activeMaterial : inactiveMaterial;
                    lastHighlight.transform.localScale = arrowStartLocalScale;
                    lastHighlight = null;
                }
            }
        }

        if (highlightObj != null)
        {
            if (highlightObj.activeSelf)
            {
                highlightObj.renderer.material = highlightMaterial;
                highlightObj.transform.localScale = arrowStartLocalScale * highlightScaleAmount;
            }
            // The arrow is remembered even when disabled, so the next call can still reset it once
            // it is enabled again.
            lastHighlight = highlightObj;
        }

    }

    private void HideHighlight()
    {
        // None maps to the forward arrow in ShowHighlight, so this moves the highlight onto
        // forward rather than removing it.
        ShowHighlight(TurnType.None, false);
    }
}
