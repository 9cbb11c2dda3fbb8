/*
 * Tilts a background object a few degrees toward the mouse by offsetting its x and y Euler angles
 * from the rotation recorded by PositionReset, while keeping its z.
 */
using UnityEngine;

public class CameraTilt : MonoBehaviour
{
    public GameObject permanentCameraBackground;

    private Vector3 originalBackgroundRotation;
    private readonly bool disableTiltInStandalone = false;
    private bool isInitialized;
    private float xTiltOld;
    private float yTiltOld;

    private float maxTiltAngle = 300;
    private readonly bool inversedY = true;

    /// <summary>
    /// Call after something has changed the original position.
    /// </summary>
    public void PositionReset()
    {
        // Each call records the current rotation. Until the first call the original rotation is
        // zero.
        originalBackgroundRotation = permanentCameraBackground.transform.rotation.eulerAngles;

        isInitialized = true;
    }

    void Update()
    {
        if (disableTiltInStandalone) return;
        float xTilt = Mathf.Clamp(Input.mousePosition.x, 0, Screen.width);
        float yTilt = Mathf.Clamp(Input.mousePosition.y, 0, Screen.height);

        // Screen.width / 2 is integer division. On a 1000-pixel-wide screen, the mouse at x = 0
        // gives 0.5 and at the right edge gives -0.5.
        float hTilt = (Screen.width / 2 - xTilt) / Screen.width;

        float vTilt;
        if (inversedY)
        {
            // With inversion this ranges from 0.5 at the bottom edge to 1.5 at the top.
            vTilt = (Screen.height / 2 + yTilt) / Screen.height;
        }
        else
        {
            vTilt = (Screen.height / 2 - yTilt) / Screen.height;
        }

        Vector3 backgroundAngle;
        backgroundAngle = new Vector3();
        // With maxTiltAngle 300, a tilt of 0.5 adds 300 * 0.5 / 100 = 1.5 degrees.
        backgroundAngle.x = originalBackgroundRotation.x + maxTiltAngle * vTilt / 100;
        backgroundAngle.y = originalBackgroundRotation.y + maxTiltAngle * hTilt / 100;

        // Keeps the result within 12 degrees of the original on x and within 22 degrees on y.
        backgroundAngle.x = Mathf.Clamp(backgroundAngle.x, originalBackgroundRotation.x - 12, originalBackgroundRotation.x + 12);
        backgroundAngle.y = Mathf.Clamp(backgroundAngle.y, originalBackgroundRotation.y - 22, originalBackgroundRotation.y + 22);


        permanentCameraBackground.transform.rotation = Quaternion.Euler(backgroundAngle.x, backgroundAngle.y, originalBackgroundRotation.z);
    }
}
