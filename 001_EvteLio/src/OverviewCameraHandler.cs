/*
 * Steers the overview camera from broker messages on the default camera queue. A pre/post
 * model-execution pair brackets a batch. The pre message stores the current zoom and eases toward
 * MinAutoPanZoom if the zoom is above it. The post message pans to the current unit and restores
 * the stored zoom. Other subscribed messages carry a CameraEvent and pan toward its positions, but
 * only in non-P2P games on another player's turn.
 */
using System.Collections.Generic;
using GarroTix.Core;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;
using UnityEngine;

public class OverviewCameraHandler : IMessageSubscriber
{
    private OverviewCamera overviewCam;
	private bool started;
	private float oldZoom;

    public OverviewCameraHandler(OverviewCamera aCamera)
    {
        overviewCam = aCamera;
        this.InitSubscriptions();
		// Calls Awake directly so the camera's myCamera is set as soon as the handler exists.
		overviewCam.Awake();
    }

    public void OnMessage(string queueName, Message message)
    {
        if ((message.MessageType == MessageType.PreQueueModelExecution))
        {
			// started ignores a repeated pre message until its post arrives, so oldZoom isn't
			// overwritten mid-batch; a post without a pre is ignored too.
			if(started)
				return;

			started = true;

			oldZoom = overviewCam.CurrentZoomDist;
			if (oldZoom > overviewCam.MinAutoPanZoom)
			{
				overviewCam.ZoomTo(overviewCam.MinAutoPanZoom, false);
			}
		} else if ((message.MessageType == MessageType.PostQueueModelExecution))
		{
			if(started == false)
				return;

			started = false;

			SHUnit unit = SHTurnController.Instance.GetCurrentUnit();
			// Pans only when there is a current unit with a view and IsFree() is false.
			if (unit != null && unit.View != null && unit.IsFree() == false)
			{
				overviewCam.PanTo(unit.View.transform.position, false);
			}

			overviewCam.ZoomTo(oldZoom, false);
		}
        else
        {
            // Every other subscribed type must carry a CameraEvent payload; an explicit cast of
            // any other object type throws.
            CameraEvent cameraEvent = (CameraEvent)message.MessageObject;
            if (cameraEvent == null || cameraEvent.Unit == null)
            {
                Debug.LogError("No no no nooooooo!");
                return;
            }
            // Skipped for P2P games and whenever the current player belongs to this client.
            if (SHModel.Instance.CurrentGameType == GameType.P2P || SHTurnController.Instance.GetCurrentPlayer().BelongsToMe())
            {
                return;
            }
                    // With both positions the camera pans to their midpoint, with only a source it
                    // pans to the source, and with no source it does not pan.
                    if (cameraEvent.SourcePosition != null)
                    {
                        if (cameraEvent.TargetPosition != null)
                        {
                            overviewCam.PanTo((Vector3)cameraEvent.SourcePosition, (Vector3)cameraEvent.TargetPosition, false);
                        }
                        else
                        {
                            overviewCam.PanTo((Vector3)cameraEvent.SourcePosition, false);
                        }
                    }
            }
        }

        #region privates

        private void InitSubscriptions()
        {
            var msgTypes = new List<int>();
            msgTypes.Add(MessageType.CameraEvent);
            msgTypes.Add(MessageType.PostUnitMoveActionIntent);
            msgTypes.Add(MessageType.PreUnitMoveItems);
            msgTypes.Add(MessageType.PreUnitAttackActionIntent);
            msgTypes.Add(MessageType.PostUnitAttackActionIntent);
			msgTypes.Add(MessageType.PreQueueModelExecution);
			msgTypes.Add(MessageType.PostQueueModelExecution);
            MessageBroker.Instance.AddSubscriber(CameraEventQueues.Default, this, msgTypes);
        }

        #endregion
    }
