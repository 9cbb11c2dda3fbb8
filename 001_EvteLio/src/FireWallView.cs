using System.Collections;
using UnityEngine;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;

/// <summary>
/// The fire wall crossing the board (SHModel.FireWall): when it moves, it slides from the tile
/// row or column it stood on to its new one and the burning tiles are refreshed; then its event
/// is finished.
/// </summary>
public class FireWallView : MonoBehaviour
{
	/// <summary>
	/// Seconds the wall takes to move one step.
	/// </summary>
	public float moveDuration = 1.0f;

	public void AnimateMovement(FireWallMovedEvent evt)
	{
		StartCoroutine(MoveCoroutine(evt));
	}

	private IEnumerator MoveCoroutine(FireWallMovedEvent evt)
	{
		FireWallObject wall = SHModel.Instance.FireWall;
		global::Grid grid = GameManager.Instance.Grid;
		if (wall != null)
		{
			Vector3 from = grid.GetTileCenter(evt.OldI, evt.OldJ);
			Vector3 to = grid.GetTileCenter(wall.IPos, wall.JPos);
			float t = 0;
			while (t < moveDuration)
			{
				t += Time.deltaTime;
				transform.position = Vector3.Lerp(from, to, Mathf.Clamp01(t / moveDuration));
				yield return null;
			}
			transform.position = to;
		}
		GameManager.Instance.UpdateTileStateObjects();
		EventManager.Instance.EventFinished(evt);
	}
}
