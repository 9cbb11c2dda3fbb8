/*
 * Makes its camera render only into the screen rectangle spanned by two world-space markers as
 * seen through a source camera. This is recomputed every LateUpdate, in edit mode too.
 */
using UnityEngine;

[AddComponentMenu("NGUI/UI/Viewport Camera")]
[RequireComponent(typeof(Camera))]
[ExecuteInEditMode]
public class UIViewport : MonoBehaviour
{
    public Camera sourceCamera;

    public Transform topLeft;
    public Transform bottomRight;

    #region Private variables;

    private Camera mCam;
    public float fullSize = 1.0f;

    #endregion Private variables;

    // Use this for initialization
    private void Start()
    {
        mCam = camera;

        if (sourceCamera == null) sourceCamera = Camera.main;
    }

    private void LateUpdate()
    {
        if (topLeft != null && bottomRight != null)
        {
            Vector3 tl = sourceCamera.WorldToScreenPoint(topLeft.position);
            Vector3 br = sourceCamera.WorldToScreenPoint(bottomRight.position);

            // Screen y grows upward, so y and height come from the bottom-right corner. On a
            // 1000x800 screen with corners at (100,600) and (500,200), the rect is (0.1, 0.25,
            // 0.4, 0.5) and the size is half of fullSize.
            Rect rect = new Rect(tl.x / Screen.width, br.y / Screen.height, (br.x - tl.x) / Screen.width, (tl.y - br.y) / Screen.height);

            float size = fullSize * rect.height;

            // Update the rect and orthographic size
            if (rect != mCam.rect) mCam.rect = rect;
            if (mCam.orthographicSize != size) mCam.orthographicSize = size;
        }
    }
}
