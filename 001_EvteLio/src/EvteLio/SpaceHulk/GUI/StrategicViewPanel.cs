/*
 * Toggles the camera on any button click: strategic switches to overview, and any other camera
 * type switches to strategic.
 */
namespace EvteLio.SpaceHulk.GUI
{
    using UnityEngine;

    using Button = EvteLio.SpaceHulk.GUI.Button;

    public class StrategicViewPanel : MonoBehaviour
    {
        private void OnButtonClicked(MonoBehaviour sender)
        {
            if (CameraManager.Instance.GetActiveCameraType() == CameraType.STRATEGIC)
            {
                CameraManager.Instance.SetActiveCamera(CameraType.OVERVIEW);
            }
            else
            {
                CameraManager.Instance.SetActiveCamera(CameraType.STRATEGIC);
            }
        }
    }
}
