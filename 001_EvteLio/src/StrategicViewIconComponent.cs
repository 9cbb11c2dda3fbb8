/*
 * Each frame while the strategic camera is active, forces the icon to a fixed 270-degree x
 * rotation; otherwise leaves the rotation alone.
 */
using UnityEngine;
using EvteLio.SpaceHulk.GameObjects;


public class StrategicViewIconComponent : MonoBehaviour
{
    public GameObject Icon;

    private void Update()
    {
        if (CameraManager.Instance != null &&
            CameraManager.Instance.GetActiveCameraType() == CameraType.STRATEGIC)
        {
            Icon.transform.rotation = Quaternion.Euler(270, 0, 0);
        }
    }
}
