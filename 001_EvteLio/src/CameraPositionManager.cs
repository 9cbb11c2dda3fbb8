/*
 * Moves the camera smoothly to named poses set in the inspector. Start sends it to the MainMenu
 * pose. SetCameraPosition picks the first entry whose label matches and restarts progress. Update
 * then interpolates position and rotation each frame until progress reaches 1, snaps to the target
 * and stops.
 */
using UnityEngine;
public class CameraPositionManager : MonoBehaviour
{
    public enum PositionLabels
    {
        MainMenu,
        Credits,
        Options,
        Achievements,
        IngameGunView,
        Instructions,
        Highscores
    }

    [System.Serializable]
    public class CameraPosition
    {
        public CameraPositionManager.PositionLabels label;
        public Transform transform;
    }

    private static CameraPositionManager instance;
    public static CameraPositionManager Instance{get { return instance; }}

    public CameraPositionManager.CameraPosition[] positions;
    public float cameraSpeed = 1f;

    private Transform targetTransform;
    private Transform startTransform;
    private float transformProgress = 0f;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        startTransform = transform;
        targetTransform = null;
        ResetCamera();
    }

    public void SetCameraPosition(CameraPositionManager.PositionLabels pos)
    {
        // The start is the camera's own Transform, so each frame interpolates from wherever the
        // camera currently is rather than from a fixed pose.
        startTransform = transform;
        transformProgress = 0;
        foreach (CameraPositionManager.CameraPosition position in positions)
        {
            // If no entry matches, the previous target, possibly null, is kept.
            if (position.label == pos)
            {
                targetTransform = position.transform;
                break;
            }
        }
    }

    public void ResetCamera()
    {
        SetCameraPosition(CameraPositionManager.PositionLabels.MainMenu);
    }

    public void Update()
    {
        if (targetTransform != null)
        {
            // At cameraSpeed 1, progress reaches 1 after about one second of frames.
            transformProgress += Time.deltaTime * this.cameraSpeed;
            transform.position = Vector3.Lerp(startTransform.position, targetTransform.position, transformProgress);
            transform.rotation = Quaternion.Slerp(startTransform.rotation, targetTransform.rotation, transformProgress);

            // Position match check
            if (transformProgress >= 1)
            {
                transform.position = targetTransform.position;
                transform.rotation = targetTransform.rotation;
                targetTransform = null;
                startTransform = null;
            }
        }
    }
}
