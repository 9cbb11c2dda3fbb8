/*
 * Abstract base for table cameras. Subclasses supply the start position, tilt, zoom and pan, while
 * this class keeps the pan, rotation and zoom targets and the shared rotate, pan-to and facing
 * logic. RotateTo shows every registered renderer, stores a yaw-only target, then passes
 * HideRendererManager the eight-way facing of that yaw. PanTo is gated by AllowInput and Bounds.
 * CalcPan turns a screen drag into a world offset on the y=0 ground plane, and ClampWithinBounds
 * limits a position to the 0..width by 0..height range.
 */
using UnityEngine;

public abstract class BaseCamera : MonoBehaviour {
    public bool AllowInput = true;
    public float PanSpeed = 1.0f;
    public float RotationSpeed = 4.0f;
    public float ZoomSpeed  = 6.0f;
    public Transform Container;
    public Rect Bounds;
    protected Camera myCamera;
    /// <summary>
    /// Horizontal plane through the origin, facing up; CalcPan raycasts against it.
    /// </summary>
    protected Plane ground = new Plane(Vector3.up, Vector3.zero);
    protected Vector3 targetPanPosition = Vector3.zero;
    protected Quaternion targetRotation = Quaternion.identity;
    protected Vector3 targetZoom = Vector3.zero;
    protected bool rotateImmediately;
    protected bool zoomImmediately;
    /// <summary>
    /// RotateTo resets this to false on every call.
    /// </summary>
    protected bool rotationDone = false;

    public abstract void SetStartPosition(Vector3 position);
    public abstract void SetStartRotation(float cameraTiltDegrees, float containerYRot);
    public abstract void Zoom(float aValue, bool doImmediately);
    public abstract void Pan(Vector2 moveDelta, bool doImmediately);

    public virtual CameraType CamType { get; protected set; }
    /// <summary>
    /// Reads as false and ignores writes while myCamera is unset.
    /// </summary>
    public virtual bool IsActive {
        get { 
            if (myCamera == null) {
                return false;
            } else {
                return myCamera.enabled;
            }
        }

        set { 
            if (myCamera == null) {
                return;
            } else {
                myCamera.enabled = value;
            }
        }
    }

    public Camera Camera {
        get { 
            if (myCamera == null) {
                Debug.LogError("Cameratype " + CamType + "'s UnityCamera is null");
                return null;
            }
            return myCamera;
        }
    }

    public void RotateTo(float yAngle, bool doImmediately) {
        // ShowAll passes direction 999, which no renderer matches, so everything is shown before
        // SetFacing hides the renderers for the new facing.
        HideRendererManager.Instance.ShowAll();
        rotateImmediately = doImmediately;
        targetRotation = Quaternion.Euler(0f, yAngle, 0f);
        HideRendererManager.Instance.SetFacing(GetFacing());
		rotationDone = false;
    }

    public void Rotate(float deltaAngle, bool doImmediately) {
        // Adds the delta to the target yaw, not the current one, so quick repeated calls
        // accumulate: a target of 90 with a delta of -90 gives 0.
        RotateTo(targetRotation.eulerAngles.y + deltaAngle, doImmediately);
    }

    public float RotationTargetY {
        get { return targetRotation.eulerAngles.y; }
    }

    /// <summary>
    /// Moves the camera to a position on the isometric table. Overwrites Y-pos to 0, no matter the passed param
    /// </summary>
    /// <param name="absolutePosition">World position to target.</param>
    /// <param name="doImmediately">If true: Move to target immediately, otherwise: Slide the camera into place.</param>
    public void PanTo(Vector3 absolutePosition, bool doImmediately) {
        if (!AllowInput) {
            return;
        }
        // The bounds check uses the new position.
        if (!Bounds.Contains(new Vector2(absolutePosition.x, absolutePosition.z))) {
            return;
        }
        absolutePosition.y = 0;   
        if (!doImmediately) {
            targetPanPosition = absolutePosition;
        } else {
            // Sets the target too, so a later slide does not pull the container back to an old
            // target.
            Container.transform.position = targetPanPosition = absolutePosition;
        }
    }

    public int GetFacing() {
        float a = targetRotation.eulerAngles.y;
        // The 22.5 shift centres each 45-degree sector on a multiple of 45: 100 becomes 122.5/45 =
        // 2.72, giving 2, and 350 becomes 372.5/45 = 8.27, giving 8, which % 8 wraps to 0.
        a += 22.5f;
        return Mathf.FloorToInt(a / 45) % 8;
    }

    protected Vector3 CalcPan(Vector2 moveDelta) {
        Ray ray = myCamera.ScreenPointToRay(Input.mousePosition);
        float rayDistance = 100.0f;
        Vector3 panPosition = Container.transform.position;

        // The two ground hits are under the mouse and under the mouse plus the delta. Their
        // difference is the world offset added to the container position, so the ground point
        // under the cursor tracks the drag.
        if (ground.Raycast(ray, out rayDistance)) {
            Vector3 startPoint = ray.GetPoint(rayDistance);
            ray = myCamera.ScreenPointToRay(Input.mousePosition + new Vector3(moveDelta.x, moveDelta.y, 0));
            if (ground.Raycast(ray, out rayDistance)) {
                startPoint = ray.GetPoint(rayDistance) - startPoint;
                panPosition += startPoint;
            } else {
                // If the second ray misses, the unchanged container position is returned.
                Debug.Log("no hit before!!");
            }
        } else {
            Debug.LogWarning("Please adjust the MaxVerticalRotation to prevent using the alternative panning system");
            // Fallback when the ray misses the plane: it moves Container directly along its own
            // axes and returns its local position with y zeroed, unlike the hit branch, which only
            // computes a position.
            Container.Translate(moveDelta.x, 0, moveDelta.y, Space.Self);
            panPosition = Container.localPosition;
            panPosition.y = 0;
        }

        return panPosition;
    }

    /// <summary>
    /// Limits to 0..Bounds.width and 0..Bounds.height. When an axis is clamped, the other axis
    /// reverts to the container's current value, so pushing past an edge stops both. With width 20,
    /// (25,5,7) and the container at (19,0,3), this gives (20,5,3).
    /// </summary>
    protected Vector3 ClampWithinBounds(Vector3 position) {
        if ( position.x > Bounds.width ) {
            position.x = Bounds.width;
            position.z = Container.transform.position.z;
        }
        if ( position.z > Bounds.height ) {
            position.z = Bounds.height;
            position.x = Container.transform.position.x;
        }
        if ( position.x < 0 ) {
            position.x = 0;
            position.z = Container.transform.position.z;
        }
        if ( position.z < 0 ) {
            position.z = 0;
            position.x = Container.transform.position.x;
        }

        return position;
    }
}
