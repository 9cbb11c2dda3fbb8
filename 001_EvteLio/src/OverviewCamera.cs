/*
 * Runs the overview camera. While active, each LateUpdate eases the container toward target pan
 * and zoom values and turns it toward a target yaw. Zoom does not move the camera: it scrubs a
 * paused OverviewZoom animation whose normalized time equals CurrentZoomDist. Pan moves are
 * accepted only when the new x and z lie inside Bounds. Immediate variants write the current
 * values directly, and the immediate flags are cleared at the end of every active frame.
 */
using UnityEngine;
using EvteLio.SpaceHulk.GameObjects;
using System.Linq;

public class OverviewCamera : BaseCamera
{
	public float DefaultZoom = 0.75f;
	public float MinAutoPanZoom = 0.25f;
	public float maxZoom;
	public bool ReverseDelta = true;
	public float minZoom = 1f;
	public bool DisableZoom;

	AnimationState zoomAnim;

	float targetZoomDistance;

    public Shader gammaFxShader;
	
	float _currentZoomDist;

	// Use this for initialization
	public void Awake () 
	{	
		// Public because OverviewCameraHandler also calls it from its constructor, so myCamera is
		// set once the handler exists.
		myCamera = this.GetComponent<Camera>();
	}

	void Start () 
	{
		//set up camera
		zoomAnim = this.animation["OverviewZoom"];
		// Speed 0 keeps the animation from advancing on its own; only CurrentZoomDist moves it.
		zoomAnim.speed = 0f;
		animation.Play("OverviewZoom");
		CamType = CameraType.OVERVIEW;
		IsActive = true;
		targetRotation = Container.rotation;
		CurrentZoomDist = targetZoomDistance = DefaultZoom;
		PanSpeed = 1f;

		HideRendererManager.Instance.ShowAll();
		HideRendererManager.Instance.SetFacing(GetFacing());
	}
	
	// Update is called once per frame
	void LateUpdate () 
	{
		if(IsActive == false) return;
		
		UpdatePan();
		UpdateZoom();
		UpdateRotation();
		// Runs after the updates so an immediate rotation request applies for one frame only.
		Reset();
	}

    #region public methods


    public void Activate()
	{
		IsActive = true;
		EvteLio.SpaceHulk.GUI.IngameGUIManager.Instance.UpdateGUI();
	    AmbientManager.Instance.ambientColor = AmbientManager.Instance.overviewAmbientColor;
	    AmbientManager.Instance.ForceUpdate();
		HideRendererManager.Instance.ShowAll();
		HideRendererManager.Instance.SetFacing(GetFacing());
	}
	
	public void Deactivate()
	{
		IsActive = false;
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
		get 
		{ 
			return _currentZoomDist; 
		}
		private set 
		{
			// With DisableZoom set, writes are dropped entirely, though ZoomTo and Zoom still
			// change targetZoomDistance.
			if (DisableZoom)
			{
				return;
			}
			// Clamped to 0..1, then raised to at least maxZoom; e.g. with maxZoom 0.2, a value of
			// 0.1 becomes 0.2 and 0.7 stays 0.7.
			_currentZoomDist = Mathf.Clamp01(value);
			_currentZoomDist = Mathf.Max(_currentZoomDist, maxZoom);
			zoomAnim.normalizedTime = _currentZoomDist;
		}
	}

	public void ZoomTo(float distance, bool doImmediately)
	{
		if (doImmediately)
		{
			CurrentZoomDist = targetZoomDistance = distance;
		}
		else
		{
			targetZoomDistance = distance;
		}
	}

	public override void Zoom(float deltaDistance, bool doImmediately)
	{
		// With ReverseDelta the sign flips: a target of 0.5 and a delta of 0.1 give 0.4, then
		// clamped to 0..1.
		if (ReverseDelta)
		{
			deltaDistance *= -1f;
		}

		this.targetZoomDistance = Mathf.Clamp01(targetZoomDistance + deltaDistance);

		float maxZoomDist = 1f;
		if (targetZoomDistance > maxZoomDist)
		{
			targetZoomDistance = maxZoomDist;
		}

		if (doImmediately)
		{
			CurrentZoomDist = targetZoomDistance;
		}
	}

	public override void Pan(Vector2 moveDelta, bool doImmediately)
	{
		Vector3 newPos = CalcPan(moveDelta);
        // A move outside Bounds is dropped rather than clamped, so the camera stays where it is at
        // the edge.
        if (Bounds.Contains(new Vector2(newPos.x, newPos.z)))
        {
		    if (!doImmediately)
		    {
			    targetPanPosition = newPos;
		    }
		    else
		    {
                Container.transform.position = targetPanPosition = newPos;
		    }
        }
	}

	public void PanTo(Vector3 absolutePosition1, Vector3 absolutePosition2, bool doImmediately)
	{
		// Pans toward the midpoint; e.g. (0,0,0) and (4,0,2) give (2,0,1).
		Vector3 averagePos = (absolutePosition1 + absolutePosition2) / 2;
		PanTo(averagePos, doImmediately);
	}

    #endregion

    #region private zoom and pan methods

    void UpdatePan()
	{
        // Lerping by deltaTime * PanSpeed covers that fraction of the remaining distance each
        // frame (e.g. 0.02 s at speed 1 moves 2 percent), so the motion slows as it nears the
        // target.
        Container.transform.position = Vector3.Lerp(Container.transform.position, targetPanPosition, Time.deltaTime * PanSpeed);
    }

	void UpdateZoom()
	{
		CurrentZoomDist = Mathf.Lerp(CurrentZoomDist, targetZoomDistance, Time.deltaTime * ZoomSpeed);
	}

	void UpdateRotation()
	{
		float angleThreshold = 0.05f;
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
			// Once the yaw gap, passed through AngleHelper.CenterDegrees, is under 0.05 degrees,
			// the rotation snaps to the target and stops updating until rotationDone is cleared.
			if (Mathf.Abs(EvteLio.Helpers.AngleHelper.CenterDegrees(targetRotation.eulerAngles.y - Container.rotation.eulerAngles.y)) < angleThreshold)
			{
				Container.rotation = targetRotation;
				rotationDone = true;
			}
		}
	}
    
	void Reset()
	{
		zoomImmediately = false;
		rotateImmediately = false;
	}

    #endregion

	public Vector3 GetTargetPosition()
	{
		return this.targetPanPosition;
	}
}
