/*
 * Moves a unit along the path of a MoveOKEvent at a fixed speed scaled by the animation-speed
 * setting. CatMovement stores the event and starts ProcessMovement, which builds world positions
 * for the path and then waits while Update advances the unit segment by segment with a lerp. After
 * the last point, FinishMovement idles the unit and turns it back to the direction it had before
 * moving. ProcessMovement then posts EventProcessingFinished for the event.
 */
using System.Collections;
using GarroTix.Core;
using GarroTix.NetworkedCombatSystem;
using UnityEngine;

/// <summary>
/// The CAT moving handler.
/// </summary>
public class CATMoveHandler : MonoBehaviour
{
	private UnitManager unitManager;
	private Transform unitTransform;

	private MoveOKEvent evt;
	private float ms;
	private Grid grid = null;
	private readonly float catSpeed = 1.5f;
	private Vector3 startMovePosition;
	private Vector3[] movePoints;

	private int currentMovePoint;
	private float currentMoveLerpValue;
	private System.Collections.Generic.List<GamePathNode> moveNodes;

	private bool moving;
	private bool finishingMovement = false;
	private UnitDirections direction;

	private float moveDistance;

	/// <summary>
	/// Init this instance.
	/// </summary>
	public void Init()
	{
		unitManager = GetComponent<UnitManager>();
		unitTransform = transform;
	}

	/// <summary>
	/// Start the cat movement with evt.
	/// </summary>
	/// <param name="e">The move event.</param>
	public void CatMovement(MoveOKEvent e)
	{
		evt = e;
		unitManager = UnitManager.GetInstance(evt.Unit);
		unitTransform = unitManager.transform;

		grid = GameManager.Instance.Grid;
		StartCoroutine(ProcessMovement());
	}

	private IEnumerator ProcessMovement()
	{
		System.Collections.ArrayList nodes = evt.MoveNodes;
		startMovePosition = unitTransform.position;
		// Node 0 is skipped and movement starts from the current transform position, so the path
		// needs at least two nodes for movePoints[0] to exist.
		movePoints = new Vector3[nodes.Count - 1];
		moveNodes = new System.Collections.Generic.List<GamePathNode>();
		// Captured before moving so that FinishMovement can restore this facing.
		direction = unitManager.Unit.Direction;

		for (int i = 1; i < nodes.Count; i++)
		{
			GamePathNode node = nodes[i] as GamePathNode;
			moveNodes.Add(node);
			movePoints[i - 1] = grid.GetTile(node.Tile.Id).GetObjectPosition();
		}

		currentMovePoint = 0;
		currentMoveLerpValue = 0;
		unitManager.SmoothLookAt(movePoints[currentMovePoint]);
		CalculateDistance();
		CalculateSpeed();
		moving = true;
		finishingMovement = false;
		// Waits until both flags are false. finishingMovement stays set until the closing turn
		// ends.
		while (moving || finishingMovement)
		{
			yield return 1;
		}

		MessageBroker.Instance.SendMessage(CombatViewQueues.Default, this, CombatViewMessages.EventProcessingFinished, evt);
	}

	private void CalculateSpeed()
	{
		ms = catSpeed * SystemSettings.Instance.GetAnimationSpeed();
	}

	private float GetTotalMoveDistance()
	{
		float d = 0;
		Vector3 prev = startMovePosition;
		foreach (Vector3 v in movePoints)
		{
			d += Vector3.Distance(prev, v);
			prev = v;
		}
		return d;
	}

	private void CalculateDistance()
	{
		moveDistance = Vector3.Distance(startMovePosition, movePoints[currentMovePoint]);
	}

	private void Update()
	{
		DoMoving();
	}

	private void DoMoving()
	{
		if (!moving || finishingMovement)
		{
			return;
		}

		// The lerp value covers one segment, and each frame adds ms times deltaTime divided by the
		// segment length. A 3-unit segment at speed 1.5 therefore takes 2 s. When the value
		// reaches 1, the next segment starts from the point just reached.
		if (currentMoveLerpValue >= 1.0f)// finished moving to this pos.
		{
			startMovePosition = movePoints[currentMovePoint];
			currentMovePoint++;

			currentMoveLerpValue = 0.0f;

			if (currentMovePoint >= movePoints.Length)
			{
				// Set before the coroutine starts, so DoMoving stops at once and ProcessMovement
				// keeps waiting after FinishMovement clears moving.
				finishingMovement = true;
				unitManager.StopSmoothLook();

				StartCoroutine(FinishMovement());
				return;
			}
			else
			{
				CalculateDistance();
				unitManager.SmoothLookAt(movePoints[currentMovePoint]);
			}
		}

		// move unit
		currentMoveLerpValue += ms * Time.deltaTime / moveDistance;
		// Vector3.Lerp clamps the value to 1, so an overshoot in the last frame of a segment still
		// lands exactly on the point.
		unitTransform.position = Vector3.Lerp(startMovePosition, movePoints[currentMovePoint], currentMoveLerpValue);
	}

	private IEnumerator FinishMovement()
	{
		moving = false;
		if (unitManager.Animator != null)
		{
			unitManager.Animator.AnimateIdle();
			unitManager.Animator.SkipDefaultIdle();
		}

		float smoothness = UnitManager.smoothLookDamping;

		Vector3 pos = unitManager.GetPosInDirection(direction);
		yield return StartCoroutine(unitManager.SmoothLookCoroutine(pos, smoothness));

		finishingMovement = false;
	}
}
