using UnityEngine;
using GarroTix.Core;

/// <summary>
/// Mouse and keyboard input (PC): the pointer over the board hovers tiles, a left press and release
/// on the same tile clicks it, the right button cancels; the pan keys (or dragging with the pan
/// button) move the camera and the zoom keys or the wheel zoom it. Tile clicks go out through
/// GameInputHelper; nothing reaches the board while the pointer is over the HUD.
/// </summary>
public class StandaloneInput : IInput
{
	/// <summary>
	/// Screen pixels the camera pans per second with the pan keys.
	/// </summary>
	public float keyPanSpeed = 600.0f;

	/// <summary>
	/// Zoom steps per second with the zoom keys; the wheel zooms by its delta.
	/// </summary>
	public float keyZoomSpeed = 2.0f;

	private Vector3 lastMousePosition;
	private bool panning;

	public StandaloneInput()
	{
		lastMousePosition = Input.mousePosition;
	}

	public void UpdateInput()
	{
		if (!InputManager.Instance.ControlsEnabled)
			return;

		UpdateCamera();

		// the HUD takes the pointer
		if (UICamera.hoveredObject != null)
		{
			lastMousePosition = Input.mousePosition;
			return;
		}

		if (Input.mousePosition != lastMousePosition)
			GameInputHelper.Instance.RaycastTile(0, TileClickType.Over);

		if (Input.GetMouseButtonDown(0))
			GameInputHelper.Instance.RaycastTile(0, TileClickType.Down);
		if (Input.GetMouseButtonUp(0))
			GameInputHelper.Instance.RaycastTile(0, TileClickType.Click);
		if (Input.GetMouseButtonUp(1))
			GameInputHelper.Instance.RaycastTile(1, TileClickType.Click);

		lastMousePosition = Input.mousePosition;
	}

	public void LateUpdateInput()
	{
	}

	private void UpdateCamera()
	{
		Vector2 pan = Vector2.zero;
		if (cInput.GetKey(GameKeys.CameraPanUp))
			pan.y += 1;
		if (cInput.GetKey(GameKeys.CameraPanDown))
			pan.y -= 1;
		if (cInput.GetKey(GameKeys.CameraPanLeft))
			pan.x -= 1;
		if (cInput.GetKey(GameKeys.CameraPanRight))
			pan.x += 1;
		pan *= keyPanSpeed * Time.deltaTime;

		// dragging with the pan button moves the board with the pointer
		if (cInput.GetKey(GameKeys.CameraPanButton))
		{
			if (panning)
			{
				Vector3 delta = Input.mousePosition - lastMousePosition;
				pan -= new Vector2(delta.x, delta.y);
			}
			panning = true;
		}
		else
		{
			panning = false;
		}

		if (pan != Vector2.zero)
			MessageBroker.Instance.SendMessage(InputManagerQueues.Default, this, InputManagerMessages.Pan, pan);

		float zoom = Input.GetAxis("Mouse ScrollWheel");
		if (cInput.GetKey(GameKeys.CameraZoomIn))
			zoom += keyZoomSpeed * Time.deltaTime;
		if (cInput.GetKey(GameKeys.CameraZoomOut))
			zoom -= keyZoomSpeed * Time.deltaTime;
		if (zoom != 0)
			MessageBroker.Instance.SendMessage(InputManagerQueues.Default, this, InputManagerMessages.Zoom, zoom);
	}
}
