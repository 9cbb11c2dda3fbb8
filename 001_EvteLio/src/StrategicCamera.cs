/*
 * Runs the strategic camera. While active, every LateUpdate turns the container toward a target
 * yaw. Only while AllowInput holds does it also ease pan and zoom toward their targets and read
 * the rotate keys. Zoom sets the camera's height, mapping 0..1 linearly between minZoom and
 * maxZoom. Pan targets are unchecked, but after each eased step the container's x and z are
 * clamped into PanBounds once those are set. Activate and Deactivate hand the yaw over from and
 * back to the overview camera so both views face the same way.
 */
using EvteLio.SpaceHulk.CameraSystem;
using EvteLio.SpaceHulk.GameObjects;
using UnityEngine;

public class StrategicCamera : BaseCamera
{
    private float targetZoomDistance;
    public float ZoomInputMultiplier = 1.0f;
    private float minZoom = 5f;
    private float maxZoom = 45f;

    private float _currentZoomDist;

    // Use this for initialization
    private void Start()
    {
        myCamera = this.GetComponent<Camera>();
        CamType = CameraType.STRATEGIC;
        // Starts inactive; Activate turns it on.
        IsActive = false;
    }

    // Update is called once per frame
    private void LateUpdate()
    {
        if (IsActive == false) return;
        
        // Rotation runs before the AllowInput check, so a pending turn finishes even while input
        // is locked.
        UpdateRotation();
        if (!AllowInput)
        {
            return;
        }

        UpdatePan();
        UpdateZoom();

        if (cInput.GetKeyDown(GameKeys.CameraRotateLeft))
        {
            CameraManager.Instance.RotateCamera(true);
        }
        else if (cInput.GetKeyDown(GameKeys.CameraRotateRight))
        {
            CameraManager.Instance.RotateCamera(false);
        }
    }

    #region public methods

    public void Activate()
    {
        IsActive = true;
        AmbientManager.Instance.ambientColor = AmbientManager.Instance.overviewAmbientColor;
        AmbientManager.Instance.ForceUpdate();
        EvteLio.SpaceHulk.GUI.IngameGUIManager.Instance.UpdateGUI();

        Vector3 rot = transform.localEulerAngles;
        // Only the y angle is used: the strategic view adopts the overview camera's target yaw
        // immediately.
        rot.y = CameraManager.Instance.OverviewCamera.RotationTargetY;
        RotateTo(rot.y, true);
    }

    public void Deactivate()
    {
        IsActive = false;
        // Passes its own target yaw back so the overview camera faces the same way on return.
        CameraManager.Instance.OverviewCamera.RotateTo(targetRotation.eulerAngles.y, true);
    }

    public override void SetStartPosition(Vector3 position)
    {
        Container.transform.position = position;
        targetPanPosition = position;
    }

    public override void SetStartRotation(float cameraTiltDegrees, float containerYRot)
    {
        Container.transform.rotation = Quaternion.Euler(new Vector3(0f, containerYRot, 0f));
        myCamera.transform.rotation = Quaternion.Euler(new Vector3(cameraTiltDegrees, 0f, 0f));
    }

    public float CurrentZoomDist
    {
        get { return _currentZoomDist; }

        private set
        {
            _currentZoomDist = Mathf.Clamp01(value);
            Vector3 newPos = myCamera.transform.position;
            // Linear height map; e.g. with the defaults 5 and 45, a zoom of 0.25 gives 5 + 40 *
            // 0.25 = 15.
            newPos.y = minZoom + (maxZoom - minZoom) * _currentZoomDist;
            myCamera.transform.position = newPos;
        }
    }

    public void SetZoomBounds(float min, float max)
    {
        minZoom = min;
        maxZoom = max;
    }

    public override void Zoom(float aValue, bool doImmediately)
    {
        if (!AllowInput)
        {
            return;
        }

        // Immediate zooms use the raw value, while eased ones are scaled by ZoomInputMultiplier;
        // e.g. target 0.5, value 0.2 and multiplier 2 give 0.9, and the result is clamped to 1.
        var multiplier = doImmediately ? 1.0f : ZoomInputMultiplier;

        targetZoomDistance = Mathf.Clamp01(targetZoomDistance + aValue * multiplier);

        if (doImmediately)
        {
            CurrentZoomDist = targetZoomDistance;
        }
    }

    private void UpdateZoom()
    {
        if (!AllowInput)
        {
            return;
        }

        CurrentZoomDist = Mathf.Lerp(CurrentZoomDist, targetZoomDistance, Time.deltaTime * ZoomSpeed);
    }

    public override void Pan(Vector2 moveDelta, bool doImmediately)
    {
        if (!AllowInput)
        {
            return;
        }

        Vector3 newPos = CalcPan(moveDelta);
        // No bounds check here; UpdatePan clamps the container after each eased step instead.
        if (!doImmediately)
        {
            targetPanPosition = newPos;
        }
        else
        {
            Container.transform.position = targetPanPosition = newPos;
        }
    }

    private void UpdatePan()
    {
        if (!AllowInput)
        {
            return;
        }

        Container.transform.position = Vector3.Lerp(Container.transform.position, targetPanPosition, Time.deltaTime * PanSpeed);
        // Clamping after the lerp keeps the container inside the bounds even when
        // targetPanPosition lies outside them.
        ClampPositionToBounds();
    }

    #endregion

    #region private Rotation methods

    private void UpdateRotation()
    {
        var angleThreshold = 0.05f;
        if (!rotationDone)
        {
            if (!rotateImmediately)
            {
                Container.rotation = Quaternion.Slerp(Container.rotation, targetRotation, RotationSpeed * Time.deltaTime);
            }
            else
            {
                Container.rotation = targetRotation;
            }
            // Snaps to the target and stops once the centred yaw gap drops under 0.05 degrees.
            if (Mathf.Abs(EvteLio.Helpers.AngleHelper.CenterDegrees(targetRotation.eulerAngles.y - Container.rotation.eulerAngles.y)) < angleThreshold)
            {
                Container.rotation = targetRotation;
                rotationDone = true;
            }
        }
    }

    #endregion

    public Bounds PanBounds { get; private set; }

    /// <summary>
    /// False until SetPanBounds is called; until then ClampPositionToBounds does nothing.
    /// </summary>
    private bool hasBounds;

    public void SetPanBounds(Bounds bounds)
    {
        hasBounds = true;
        PanBounds = bounds;
    }

    private void ClampPositionToBounds()
    {
        if (!hasBounds)
        {
            return;
        }

        // Only x and z are clamped; height is left to the zoom.
        var position = Container.transform.position;
        if (position.x < PanBounds.min.x)
            position.x = PanBounds.min.x;
        if (position.z < PanBounds.min.z)
            position.z = PanBounds.min.z;
        if (position.x > PanBounds.max.x)
            position.x = PanBounds.max.x;
        if (position.z > PanBounds.max.z)
            position.z = PanBounds.max.z;

        Container.transform.position = position;
    }
}
