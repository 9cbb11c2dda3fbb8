/*
 * Turns raw touches into camera and game gestures through a finite state machine with these
 * states: None, HoldOn, Hold, Pan, Swipe, Zoom and Invalid. UpdateInput runs once per frame. It
 * reads which controls are allowed, collects the live touches and calls the handler for the
 * current state. That handler may fire a transition, and OnStateChange then resets per-state data
 * and triggers clicks or hold actions. A pan is sent as a message. A two-finger swipe rotates the
 * camera, and a pinch sets a target FOV that LateUpdateInput eases toward. GUI button events are
 * held off during any gesture and for half a second after it ends.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GarroTix.Core;
using GarroTix.NetworkedCombatSystem;

public class IOSInput : IInput
{
    #region Enums

    /// <summary>
    /// Values are registered with the state machine by type, and State casts its integer id back to
    /// this enum.
    /// </summary>
    public enum InputStates
    {
        None,
        HoldOn,
        Hold,
        Pan,
        Zoom,
        Swipe,
        Invalid
    }

    /// <summary>
    /// Each value names one edge added in InitStates, and applying one that has no edge from the
    /// current state follows whatever the state machine does with it.
    /// </summary>
    public enum InputTransitions
    {
        Touch1,
        Touch1Pan,
        Touch2Swipe,
        HoldStarted,
        HoldCanceled,
        Touch1Stop,
        HoldStop,
        PanStart,
        SwipeStart,
        PanSwipe,
        SwipeZoom,
        SwipePan,
        ZoomPan,
        CameraStop,
        Invalidate,
        Restore
    }
    #endregion

    /// <summary>
    /// Counts seconds since the first finger landed in HoldOn, and it is reset to zero by the
    /// Touch1 transition.
    /// </summary>
    private float panStartTimer = 0;
    private float dpi;
    
    /// <summary>
    /// Tile under the finger at touch-down, compared with the release tile so a drag across tiles
    /// does not count as a tile click, and it is cleared after any other transition.
    /// </summary>
    private GridTile touchedTile;
    private FiniteStateMachine stateMachine;
    /// <summary>
    /// Recomputed every frame in UpdateInput before any state handler reads them.
    /// </summary>
    private bool gameInput;
    private bool wholeInput;

    private List<Touch> touches;
    /// <summary>
    /// Zero means no pinch baseline yet, and OnStateChange sets it back to zero each time Zoom is
    /// entered from another state.
    /// </summary>
    private float initialZoomDistance = 0;
    private float wantedZoom;
    private float initialFOV;
    private float skipUITimer;

    /// <summary>
    /// Screen position of the first live touch, and it is not updated once no finger is down, so on
    /// release it still holds the last position seen while touching.
    /// </summary>
    private Vector3 endPosition = ViewManager.FarPosition;

    /// <summary>
    /// Cleared on entering Swipe, so every swipe takes a fresh start point on its first frame.
    /// </summary>
    private bool swipePositionSet;
    private Vector2 initialSwipePosition;

    /// <summary>
    /// Holding one finger longer than this without enough movement turns HoldOn into Hold.
    /// </summary>
    private readonly float panStartTimeout = 0.2f; // secs
    private readonly float panStartMagnitude = 0.1f; // inches
    private readonly float smoothZoom = 3.4f; // lerp speed
    /// <summary>
    /// These are FOV degrees, and HandleZoom clamps the wanted FOV to the range 40 to 90.
    /// </summary>
    private readonly float minZoom = 90; // kindof max
    private readonly float maxZoom = 40; // kindof min
    /// <summary>
    /// Distances in inches between the two fingers: above 1.2 the gesture is a pinch, and a 1.1
    /// inch move of the first finger rotates the camera.
    /// </summary>
    private readonly float maxSwipeDistance = 1.2f;
    private readonly float swipeRotationTriggerDistance = 1.1f;

    private UICamera _uicamera;
    private Camera _cameraObject;

    /// <summary>
    /// Finds the object at path _GUI/Camera on first use and reuses it after that, looking it up
    /// again only if the cached reference reads as null.
    /// </summary>
    public UICamera CachedUICamera
    {
        get
        {
            if (_uicamera == null)
                _uicamera = GameObject.Find("_GUI/Camera").GetComponent<UICamera>();
            return _uicamera;
        }
    }

    public Camera CachedUICameraObject
    {
        get
        {
            if (_cameraObject == null)
                _cameraObject = GameObject.Find("_GUI/Camera").camera;
            return _cameraObject;
        }
    }

    public IOSInput()
    {
        // setup states
        InitStates();

        // get dpi of device
        dpi = Screen.dpi;
        // A dpi of zero would make every inch conversion divide by zero, so 132 is used instead.
        if (dpi == 0)
        {
            Debug.LogError("Unable to determine screen DPI. Setting to 132");
            dpi = 132;
        }
    }

    /// <summary>
    /// The current state id from the machine, cast to the enum.
    /// </summary>
    public IOSInput.InputStates State
    {
        get { return (IOSInput.InputStates)stateMachine.GetCurrentState(); }
    }

    #region The state and state transition stuff

    void InitStates()
    {
        // States from None cover one finger (HoldOn, or straight to Pan), two fingers (Swipe).
        // CameraStop returns Pan, Zoom and Swipe to None. Invalidate reaches Invalid from every
        // other state, and only Restore leaves Invalid.
        stateMachine = new FiniteStateMachine();
        stateMachine.AddStates(typeof (InputStates));

        // from none to hold on, pan, swipe
        stateMachine.AddStateTransition(InputStates.None, InputStates.HoldOn, InputTransitions.Touch1);
        stateMachine.AddStateTransition(InputStates.None, InputStates.Pan, InputTransitions.Touch1Pan);
        stateMachine.AddStateTransition(InputStates.None, InputStates.Swipe, InputTransitions.Touch2Swipe);
        // hold on to hold
        stateMachine.AddStateTransition(InputStates.HoldOn, InputStates.Hold, InputTransitions.HoldStarted);
        // hold started canceled to pan
        stateMachine.AddStateTransition(InputStates.Hold, InputStates.Pan, InputTransitions.HoldCanceled);
        // hold on to back to none after one touch stops 
        stateMachine.AddStateTransition(InputStates.HoldOn, InputStates.None, InputTransitions.Touch1Stop);
        // hold back to none
        stateMachine.AddStateTransition(InputStates.Hold, InputStates.None, InputTransitions.HoldStop);
        // hold on to pan
        stateMachine.AddStateTransition(InputStates.HoldOn, InputStates.Pan, InputTransitions.PanStart);
        // hold on to swipe
        stateMachine.AddStateTransition(InputStates.HoldOn, InputStates.Swipe, InputTransitions.SwipeStart);
        // pan to swipe
        stateMachine.AddStateTransition(InputStates.Pan, InputStates.Swipe, InputTransitions.PanSwipe);

        // swipe to zoom
        stateMachine.AddStateTransition(InputStates.Swipe, InputStates.Zoom, InputTransitions.SwipeZoom);
        // zoom to pan when touching screen when still zoomed
        stateMachine.AddStateTransition(InputStates.Zoom, InputStates.Pan, InputTransitions.ZoomPan);
        // swipe to pan when touching screen with one finger
        stateMachine.AddStateTransition(InputStates.Swipe, InputStates.Pan, InputTransitions.SwipePan);

        // transitions to none
        stateMachine.AddGroupTransition(InputTransitions.CameraStop, InputStates.None, InputStates.Pan, InputStates.Zoom, InputStates.Swipe);

        // transitions to invalid
        stateMachine.AddGroupTransition(InputTransitions.Invalidate, InputStates.Invalid,
            InputStates.HoldOn,
            InputStates.Hold,
            InputStates.Pan,
            InputStates.Zoom,
            InputStates.Swipe,
            InputStates.None);

        // invalid - back to none
        stateMachine.AddStateTransition(InputStates.Invalid, InputStates.None, InputTransitions.Restore);

        // All per-transition side effects run from this callback, so state handlers only have to
        // choose a transition.
        stateMachine.onStateChange = OnStateChange;
    }

    /// <summary>
    /// gameInput needs the user-input game state and the overview camera, while wholeInput needs
    /// enabled controls and the overview or strategic camera. A gesture that starts without
    /// gameInput goes straight to Pan, so tapping and holding stays off.
    /// </summary>
    public void UpdateInput()
    {
        gameInput = StateManager.State == GameStates.UserInput &&
                    CameraManager.Instance.CurrentCameraType == CameraType.OVERVIEW;
        wholeInput = InputManager.Instance.ControlsEnabled &&
                     (CameraManager.Instance.CurrentCameraType == CameraType.OVERVIEW ||
                      CameraManager.Instance.CurrentCameraType == CameraType.STRATEGIC);

        // Touches must be gathered before CheckControls, because every state handler and the
        // Touch1 callback index into this list.
        touches = GetActiveTouches();

        CheckControls();

        // The in-game GUI is shown only while no gesture is in progress.
        EvteLio.SpaceHulk.GUI.IngameGUIManager.Instance.SetActive(State == InputStates.None);
        CheckUITimer();
    }

    /// <summary>
    /// Runs after UpdateInput. Each frame while in Zoom the camera FOV moves a fraction
    /// deltaTime*3.4 of the way to wantedZoom, about 0.057 at 60 frames per second, which gives an
    /// easing that slows near the target.
    /// </summary>
    public void LateUpdateInput()
    {
        switch (State)
        {
            case InputStates.Zoom:

                Camera activeCamera = CameraManager.Instance.GetActiveCamera();
                if (!Mathf.Approximately(activeCamera.fieldOfView, wantedZoom))
                {
                    // lerp it!
                    activeCamera.fieldOfView = Mathf.Lerp(activeCamera.fieldOfView,
                        wantedZoom,
                        Time.deltaTime*smoothZoom);
                }

                break;
        }
    }

    /// <summary>
    /// Calls one handler for the current state, so at most one gesture step runs per frame before
    /// any transitions it fires.
    /// </summary>
    void CheckControls()
    {
        switch (State)
        {
            case InputStates.None:
                ProcessNoneState();
                break;

            case InputStates.HoldOn:
                ProcessHoldOnState();
                break;

            case InputStates.Hold:
                ProcessHoldState();
                break;

            case InputStates.Pan:
                ProcessPanState();
                break;

            case InputStates.Swipe:
                ProcessSwipeState();
                break;

            case InputStates.Zoom:
                ProcessZoomState();
                break;

            case InputStates.Invalid:
                ProcessInvalidState();
                break;
        }
    }

    /// <summary>
    /// Ids come from the state machine as integers and are cast back to the two enums.
    /// </summary>
    void OnStateChange(int fromStateId, int toStateId, int transId)
    {
        // skip initial transition
        if (transId == -1)
            return;

        InputTransitions transition = (InputTransitions)transId;
        InputStates fromState = (InputStates)fromStateId;
        InputStates toState = (InputStates)toStateId;

        // On any transition into a state other than current - do state initialisations
        // first - Zoom
        if (toState == InputStates.Zoom && fromState != InputStates.Zoom)
            initialZoomDistance = 0;
        // then - Swipe
        if (toState == InputStates.Swipe && fromState != InputStates.Swipe)
            swipePositionSet = false;

        // do specific transition stuff...
        switch (transition)
        {
            // on touch 1... set timer to zero
            case InputTransitions.Touch1:
                panStartTimer = 0;
                // Safe to index because None and HoldOn apply Touch1 only when exactly one touch
                // is live.
                touchedTile = GameInputHelper.Instance.SimpleRaycastTile(GetTouchPosition(touches[0]));
                break;

            case InputTransitions.Touch1Stop:
                // The release handling for a short tap is a click at endPosition, which is the
                // last position of the lifted finger.
                Check3DClick();
                touchedTile = null;
                break;
            // on hold started, check what is being held
            case InputTransitions.HoldStarted:
                // CheckHoldStart may itself fire HoldCanceled, moving on from Hold to Pan inside
                // this callback.
                CheckHoldStart();
                break;
            // emulate a long tap
            case InputTransitions.HoldStop:
                Check3DClick();
                touchedTile = null;
                break;

            default:
                touchedTile = null;
                break;
        }

        // skip the initial GUI event on the first touch
        if (toState != InputStates.None)
            EvteLio.SpaceHulk.GUI.Button.skipNextEvent = true;
        else
        {
            // Returning to None keeps GUI events suppressed for 0.5 s, so the finger lift that
            // ends a gesture does not also press a button.
            StartSkipUITimer();
        }
    }

    /// <summary>
    /// From idle, one finger goes to HoldOn when game input is allowed and otherwise to Pan. Two
    /// fingers on the overview camera go to Swipe, and any other count invalidates.
    /// </summary>
    void ProcessNoneState()
    {
        if (!wholeInput)
            return;

        // touch 0
        if (touches.Count == 0)
            return;

        // single touch
        if (touches.Count == 1)
        {
            if (gameInput)
                stateMachine.ApplyTransition(InputTransitions.Touch1);
            else
                stateMachine.ApplyTransition(InputTransitions.Touch1Pan);
        }
        else if (touches.Count == 2 && CameraManager.Instance.CurrentCameraType == CameraType.OVERVIEW)
            stateMachine.ApplyTransition(InputTransitions.Touch2Swipe);
        else
            stateMachine.ApplyTransition(InputTransitions.Invalidate);
    }

    void ProcessHoldOnState()
    {
        if (!wholeInput || !gameInput)
        {
            stateMachine.ApplyTransition(InputTransitions.Invalidate);
            return;
        }
        // touch 0 - stop
        if(touches.Count == 0)
        {
            stateMachine.ApplyTransition(InputTransitions.Touch1Stop);
        }
        // touch 1
        else if (touches.Count == 1)
        {
            // HoldOn resolves in one of two ways. If time runs out first, 0.2 s after touch-down,
            // it becomes a hold. If one frame moves more than 0.1 inch, it becomes a pan; at 132
            // dpi that is a delta over 13.2 pixels in a single frame.
            panStartTimer += Time.deltaTime;
            if (panStartTimer > panStartTimeout)
                stateMachine.ApplyTransition(InputTransitions.HoldStarted);
            else if (touches[0].phase == TouchPhase.Moved)
            {
                if(touches[0].deltaPosition.magnitude/dpi > panStartMagnitude)
                    stateMachine.ApplyTransition(InputTransitions.PanStart);
            }
        }
        // touch 2
        else if (touches.Count == 2 && CameraManager.Instance.CurrentCameraType == CameraType.OVERVIEW)
        {
            stateMachine.ApplyTransition(InputTransitions.SwipeStart);
        }
        else
            stateMachine.ApplyTransition(InputTransitions.Invalidate);
    }

    /// <summary>
    /// A steady single finger does nothing here, since the hold action already ran on entry.
    /// Lifting it fires HoldStop, and a second finger invalidates.
    /// </summary>
    void ProcessHoldState()
    {
        if (!wholeInput || !gameInput)
        {
            stateMachine.ApplyTransition(InputTransitions.Invalidate);
            return;
        }
        // touch 0 - on finger liften
        if (touches.Count == 0)
        {
            stateMachine.ApplyTransition(InputTransitions.HoldStop);
        }
        else if (touches.Count > 1)
            stateMachine.ApplyTransition(InputTransitions.Invalidate);
    }

    void ProcessPanState()
    {
        if (!wholeInput)
        {
            stateMachine.ApplyTransition(InputTransitions.Invalidate);
            return;
        }
        // touch 0 - stop this actiojn
        if (touches.Count == 0)
        {
            stateMachine.ApplyTransition(InputTransitions.CameraStop);
        }
        // process touch 1 - pan
        else if (touches.Count == 1)
        {
            // The frame delta is negated and sent every frame while one finger stays down.
            Vector2 dir = -touches[0].deltaPosition;
            MessageBroker.Instance.SendMessage(InputManagerQueues.Default, this, InputManagerMessages.Pan, dir);
        }
        else if (touches.Count == 2 && CameraManager.Instance.CurrentCameraType == CameraType.OVERVIEW)
        {
            stateMachine.ApplyTransition(InputTransitions.PanSwipe);
        }
        else
            stateMachine.ApplyTransition(InputTransitions.Invalidate);
    }

    /// <summary>
    /// Swipe needs the overview camera and two fingers, and dropping to one finger turns the
    /// gesture into a pan.
    /// </summary>
    void ProcessSwipeState()
    {
        if (!wholeInput || CameraManager.Instance.CurrentCameraType != CameraType.OVERVIEW)
        {
            stateMachine.ApplyTransition(InputTransitions.Invalidate);
            return;
        }
        // touch 0 - stop this actiojn
        if (touches.Count == 0)
        {
            stateMachine.ApplyTransition(InputTransitions.CameraStop);
        }
        // process touch 2
        else if (touches.Count == 2)
        {
            HandleSwipe();
        }
        //  process touch 1 - pan if swiping and touching/panning at once
        else if (touches.Count == 1)
        {
            stateMachine.ApplyTransition(InputTransitions.SwipePan);
        }
        else
            stateMachine.ApplyTransition(InputTransitions.Invalidate);
    }

    /// <summary>
    /// Mirrors Swipe, except that two fingers keep updating the pinch target.
    /// </summary>
    void ProcessZoomState()
    {
        if (!wholeInput || CameraManager.Instance.CurrentCameraType != CameraType.OVERVIEW)
        {
            stateMachine.ApplyTransition(InputTransitions.Invalidate);
            return;
        }
        // touch 0 - stop this actiojn
        if (touches.Count == 0)
        {
            stateMachine.ApplyTransition(InputTransitions.CameraStop);
        }
        // process touch 2 - do zoom
        else if (touches.Count == 2)
        {
            HandleZoom();
        }
        // process touch 1 - switch to pan
        else if (touches.Count == 1)
        {
            stateMachine.ApplyTransition(InputTransitions.ZoomPan);
        }
        else
            stateMachine.ApplyTransition(InputTransitions.Invalidate);
    }

    /// <summary>
    /// Invalid only leaves once every finger is up, so a broken gesture cannot restart until the
    /// screen is cleared.
    /// </summary>
    private void ProcessInvalidState()
    {
        if (touches.Count == 0)
            stateMachine.ApplyTransition(InputTransitions.Restore);
    }

    #endregion

    #region Touch stuff

    /// <summary>
    /// Ended and Canceled touches are left out, so a finger counts as gone in the same frame it
    /// lifts.
    /// </summary>
    List<Touch> GetActiveTouches()
    {
        List<Touch> ret = new List<Touch>();

        // no input = no touch
        if (Input.touchCount == 0)
            return ret;

        // filter only eligble phases
        bool setEndPos = false;
        foreach (Touch touch in Input.touches)
        {
            if (touch.phase == TouchPhase.Began
                || touch.phase == TouchPhase.Moved
                || touch.phase == TouchPhase.Stationary)
            {
                ret.Add(touch);
                // Only the first eligible touch sets endPosition.
                if (!setEndPos)
                {
                    endPosition = GetTouchPosition(touch);
                    setEndPos = true;
                }
            }
        }

        return ret;
    }

    /// <summary>
    /// A 3D object under endPosition takes priority. Otherwise a tile click is sent only when the
    /// release tile equals the touch-down tile, and anything else counts as an empty click.
    /// </summary>
    void Check3DClick()
    {
        // check for 3D obj
        var htObj = GameInputHelper.Instance.SimpleRaycastObject(endPosition);
        if (htObj != null)
        {
            GameInputHelper.Instance.ObjectClicked(htObj, 0, TileClickType.Click);
        }
        else
        {
            GridTile clickedTile = GameInputHelper.Instance.SimpleRaycastTile(endPosition);
            if (touchedTile != null && touchedTile == clickedTile)
            {
                GameInputHelper.Instance.TileSimpleClicked(touchedTile, TileClickType.Click);
            }
            else
            {
                GameInputHelper.Instance.EmptyClick(0, TileClickType.Click);
            }
        }
    }

    /// <summary>
    /// The touch-down tile is reused, and a raycast is made only if none was found then.
    /// </summary>
    void CheckHoldStart()
    {
        // check the hold action - on floor or object
        // process on floor - default press handling
        if(touchedTile == null)
            touchedTile = GameInputHelper.Instance.SimpleRaycastTile(GetTouchPosition(touches[0]));

        // A usable tile gets a hold click. Otherwise an object under the finger keeps the state at
        // Hold until the lift fires Check3DClick, and with neither the hold is cancelled into a
        // pan.
        if (touchedTile != null && ActionManager.Instance.CanUseTile(touchedTile))
        {
            GameInputHelper.Instance.TileSimpleClicked(touchedTile, TileClickType.Hold);
        }
        // process hit on 3d object
        else
        {
            var htObj = GameInputHelper.Instance.SimpleRaycastObject(endPosition);
            if (htObj != null)
            {
                return; // hold on a 3d object is left as is, wait for touch stop
            }
            else
            {
                // cancel hold
                stateMachine.ApplyTransition(InputTransitions.HoldCanceled);
            }
        }
    }

    #endregion

    #region Action

    /// <summary>
    /// Converts the 2D touch position to a Vector3 with z set to 0 for the raycast helpers.
    /// </summary>
    Vector3 GetTouchPosition(Touch touch)
    {
        Vector3 pos = touch.position;
        return pos;
    }

    void HandleSwipe()
    {
        // These reads use Input.touches directly rather than the filtered list.
        float currentDistance = Vector2.Distance(Input.touches[0].position, Input.touches[1].position) / dpi;
        
        if (currentDistance == 0)
            return;

        // if distance higher, zoom
        if (currentDistance > maxSwipeDistance)
        {
            // Fingers spread more than 1.2 inches apart turn the gesture into a zoom. Smaller
            // spreads are treated as a swipe that may rotate the camera.
            stateMachine.ApplyTransition(InputTransitions.SwipeZoom);
        }
        else
        {
            if (!swipePositionSet)
            {
                initialSwipePosition = Input.touches[0].position;
                swipePositionSet = true;
            }

            float swipeDistance = Vector2.Distance(Input.touches[0].position, initialSwipePosition) / dpi;
            if (swipeDistance >= swipeRotationTriggerDistance)
            {
                // Only the horizontal sign decides the rotation: a negative x moves the first
                // finger leftward and rotates left.
                Vector2 dir = Input.touches[0].position - initialSwipePosition;
                bool left = dir.x < 0 ? true : false;

                CameraManager.Instance.RotateCamera(left);

                // Invalidating after the rotation stops further rotations until all fingers lift.
                stateMachine.ApplyTransition(InputTransitions.Invalidate);
            }
        }
    }

    /// <summary>
    /// Scales the FOV recorded at pinch start by the inverse of the finger-spread ratio. For
    /// example, with a start spread of 1.5 in and FOV 60, spreading to 3 in gives 60/2 = 30, which
    /// is clamped to 40. Pinching to 0.75 in gives 120, which is clamped to 90.
    /// </summary>
    void HandleZoom()
    {
        // get distance
        float currentDistance = Vector2.Distance(Input.touches[0].position, Input.touches[1].position)/dpi;
        if (currentDistance == 0)
            return;

        // on no initial yet, set initial, set initial FOV
        if (initialZoomDistance == 0)
        {
            // The baseline is taken on the first zoom frame with a nonzero spread.
            initialZoomDistance = currentDistance;
            initialFOV = CameraManager.Instance.GetActiveCamera().fieldOfView;
        }

        // calculate new FOV for weighted current distance
        float zoomRatio = currentDistance/initialZoomDistance;

        // snap to limits
        wantedZoom = Mathf.Clamp(initialFOV/zoomRatio, maxZoom, minZoom);
    }

    /// <summary>
    /// Used when a gesture ends; CheckUITimer counts it down.
    /// </summary>
    void StartSkipUITimer()
    {
        EvteLio.SpaceHulk.GUI.Button.skipNextEvent = true;
        skipUITimer = 0.5f;
    }

    /// <summary>
    /// The flag is cleared only after the timer runs out while idle, so a new gesture keeps it
    /// held.
    /// </summary>
    void CheckUITimer()
    {
        if (!EvteLio.SpaceHulk.GUI.Button.skipNextEvent)
            return;

        if (skipUITimer > 0)
            skipUITimer -= Time.deltaTime;
        if(skipUITimer <= 0 && State == InputStates.None)
            EvteLio.SpaceHulk.GUI.Button.skipNextEvent = false;
    }

    #endregion
}
