/*
 * Singleton that owns the overview and strategic cameras, routes input messages to whichever one
 * is current, and switches between them. Awake publishes Instance and wraps each camera in a
 * handler. Start applies gamma and the overview ambient color, turns off the strategic camera and
 * subscribes to the input queue, and OnDestroy unsubscribes. Pan, PanTo and Zoom messages are
 * ignored unless Combat.State is Game; otherwise they are forwarded to GetCurrentCamera, which
 * maps currentCameraType to a BaseCamera. SetActiveCamera deactivates the old camera before
 * activating the new one.
 */
using UnityEngine;
using System.Collections.Generic;
using GarroTix.Core;
using GarroTix.NetworkedCombatSystem;
using EvteLio.SpaceHulk.CameraSystem;

/**
* The CameraManager takes care of both the virtual and actual cameras.
* To change cameras, simply set any other camera reference to active and the
* previous camera will automatically deactivate, and vise versa.
*/
public class CameraManager : MonoBehaviour, IMessageSubscriber {
    /// <summary>
    /// Set in Awake and cleared in OnDestroy.
    /// </summary>
    public static CameraManager Instance;
    public OverviewCamera OverviewCamera;

    public StrategicCamera StrategicCamera;
    public POVCamera POVCamera;

    private OverviewCameraHandler overviewCamHandler;
    private StrategicViewHandler strategicViewHandler;

    private Rect cameraBounds;

    /// <summary>
    /// Only OVERVIEW and STRATEGIC map to a camera here. Any other value makes GetCurrentCamera
    /// return null and GetActiveCamera log an error.
    /// </summary>
    private CameraType currentCameraType = CameraType.OVERVIEW;

    private AmbientManager ambientManager;

    /// <summary>
    /// Set on every accepted Pan message; nothing in this class clears it.
    /// </summary>
    public bool CameraMoved;

    public Rect CameraBounds {
        get { return cameraBounds; }
        set {
            cameraBounds = value;
            // Both cameras receive the same Rect, so PanTo checks agree whichever camera is
            // current.
            OverviewCamera.Bounds = value;
            StrategicCamera.Bounds = value;
        }
    }

    void Awake() {
        Instance = this;
        // The handlers are built from the serialized camera references, so those must be assigned
        // before Awake runs.
        overviewCamHandler = new OverviewCameraHandler(OverviewCamera);
        strategicViewHandler = new StrategicViewHandler(StrategicCamera);
    }

    /// <summary>
    /// Cleanup
    /// </summary>
    protected void OnDestroy() {
        RemoveSubsciptions();
        Instance = null;
    }

    void Start() {
        SetGamma(SystemSettings.Instance.Gamma);
        ambientManager = AmbientManager.Instance;
        // Overview is the starting camera, so its ambient color is applied and pushed at once.
        ambientManager.ambientColor = ambientManager.overviewAmbientColor;
        ambientManager.ForceUpdate();

        currentCameraType = CameraType.OVERVIEW;
        // Only the strategic camera is switched off; the overview camera is left as it is.
        if ( StrategicCamera != null ) {
            StrategicCamera.IsActive = false;
        }
        InitSubsciptions();
    }

    public StrategicViewHandler StrategicViewHandler {
        get { return strategicViewHandler; }
    }

    public CameraType CurrentCameraType {
        get {
            return currentCameraType;
        }
    }

    /// <summary>
    /// Each branch unboxes MessageObject to a fixed type (Vector2, Vector3 or float), so a payload
    /// of another type throws an InvalidCastException.
    /// </summary>
    public void OnMessage(string queueName, Message message) {
        if ( message.Is(InputManagerMessages.Pan) ) {
            if ( Combat.State != CombatState.Game ) return;
            CameraMoved = true;
            Vector2 moveDelta = (Vector2)message.MessageObject;
            // Player drags go through the PanCamera overload that pans immediately.
            PanCamera(moveDelta, CameraInputSender.PLAYER_INPUT);
        } else if ( message.Is(InputManagerMessages.PanTo) ) {
            if ( Combat.State != CombatState.Game ) return;
            Vector3 targetPos = (Vector3)message.MessageObject;
            // PanTo messages always jump, while zoom at 231 is passed false so the camera eases.
            PanTo(targetPos, true);
        } else if ( message.Is(InputManagerMessages.Zoom) ) {
            if ( Combat.State != CombatState.Game ) return;
            float zoomValue = (float)message.MessageObject;
            GetCurrentCamera().Zoom(zoomValue, false);
        }
    }

    /**
     * Gets a reference to SpaceHulk's overview camera.
     * 
     * @return OverviewCameraHandler SpaceHulk's OverviewCameraHandler
     */
    public OverviewCameraHandler OverviewCamHandler {
        get { return overviewCamHandler; }
    }

    public void SetCameraStartPos(Vector3 overviewPos) {
        OverviewCamera.SetStartPosition(overviewPos);
        StrategicCamera.SetStartPosition(overviewPos);
    }

    /**
    * Sets the camera created to active
    */
    public void SetActiveCamera(CameraType aCamera) {
        // Re-selecting the current type returns early, so the camera is not deactivated and
        // reactivated.
        if ( currentCameraType == aCamera ) return;
        switch ( currentCameraType ) {
            case CameraType.OVERVIEW:
                OverviewCamera.Deactivate();
                break;
            case CameraType.STRATEGIC:
                StrategicCamera.Deactivate();
                break;
            // An unknown current type only logs, and the switch still goes ahead.
            default:
                Debug.LogError("Error when deactivating camera. Trying to set: " + aCamera + " Current: " + currentCameraType);
                break;
        }

        // Updated even when the new type has no camera case, after which GetCurrentCamera returns
        // null.
        currentCameraType = aCamera;

        switch ( aCamera ) {
            case CameraType.OVERVIEW:
                OverviewCamera.Activate();
                break;
            case CameraType.STRATEGIC:
                StrategicCamera.Activate();
                // The strategic view also needs its handler activated.
                strategicViewHandler.Activate();
                break;
            default:
                Debug.LogError("Error: No camera set! Trying to set " + aCamera);
                break;
        }
    }

    /// <summary>
    /// A function to assess which camera is active
    /// </summary>
    /// <returns>Camera activeCamera</returns>
    public Camera GetActiveCamera() {
        switch ( currentCameraType ) {
            case CameraType.OVERVIEW:
                // Goes through BaseCamera.Camera, which logs and returns null when the Unity
                // camera is unset.
                return OverviewCamera.Camera;
            case CameraType.STRATEGIC:
                return StrategicCamera.Camera;
            default:
                Debug.LogError("ERROR: No camera set as active! currentCameraType " + currentCameraType);
                return null;
        }
    }

    /// <summary>
    /// Gets the active camera type.
    /// </summary>
    /// <returns></returns>
    public CameraType GetActiveCameraType() {
        return currentCameraType;
    }

    public void PanTo(Vector3 absolutePosition, bool doImmediately) {
        GetCurrentCamera().PanTo(absolutePosition, doImmediately);
    }

    /// <summary>
    /// Rotate to the world state around the Y-axis, LEFT or RIGHT
    /// </summary>
    /// <param name="rotateLeft">if true, rotate world left. if false, rotate world right.</param>
    public void RotateCamera(bool rotateLeft) {
        // Rotation is only allowed during play and on the turn of a human-controlled player.
        if ( Combat.State != CombatState.Game ) {
            return;
        }
        Player currentPlayer = Combat.TurnController.GetCurrentPlayer();
        if ( currentPlayer.Controller != UnitControllerType.Player ) {
            return;
        }
        // Left adds +90 and right adds -90 to the target yaw, eased rather than immediate.
        GetCurrentCamera().Rotate(rotateLeft ? rotationAngle : -1 * rotationAngle, false);
    }

    private int rotationAngle = 90;

    public bool IsBoundsInsideCameraFrustum(Bounds bounds) {
        // True when the box is inside or intersects the six frustum planes of the current camera.
        return GeometryUtility.TestPlanesAABB(GeometryUtility.CalculateFrustumPlanes(GetCurrentCamera().camera), bounds);
    }

    public bool IsUnitInsideCameraFrustum(GarroTix.NetworkedCombatSystem.Model.SHUnit unit) {
        UnitManager unitManager = UnitManager.GetInstance(unit);
        // Uses the bounds of the collider on the unit's UnitManager.
        return IsBoundsInsideCameraFrustum(unitManager.collider.bounds);
    }

    private BaseCamera GetCurrentCamera() {
        switch ( currentCameraType ) {
            case CameraType.OVERVIEW:
                return OverviewCamera;
            case CameraType.STRATEGIC:
                return StrategicCamera;
            default:
                return null;
        }
    }

    //================================== PRIVATE FUNCTIONS ================================== 

    private void InitSubsciptions() {
        // These three ids match the three branches in OnMessage.
        List<int> messageList = new List<int>();
        messageList.Add((int)InputManagerMessages.Pan);
        messageList.Add((int)InputManagerMessages.Zoom);
        messageList.Add((int)InputManagerMessages.PanTo);
        MessageBroker.Instance.AddSubscriber(InputManagerQueues.Default, this, messageList);
    }

    private void RemoveSubsciptions() {
        MessageBroker.Instance.RemoveSubscriber(this);
    }

    private void PanCamera(Vector2 aValue, CameraInputSender aSender) {
        PanCamera(aValue, aSender, true);
    }

    private void PanCamera(Vector2 aValue, CameraInputSender aSender, bool doImmediately) {
        GetCurrentCamera().Pan(aValue, doImmediately);
    }

    public void SetGamma(float value) {
        CC_BrightnessContrastGamma comp;
        comp = OverviewCamera.GetComponent<CC_BrightnessContrastGamma>();
        if ( comp != null ) {
            // Maps the setting linearly: 0 gives 0.25, 0.5 gives 1.375, and 1 gives 2.5. Only the
            // overview camera's component is changed.
            comp.gamma = value * 2.25f + 0.25f;
        }
    }
}
