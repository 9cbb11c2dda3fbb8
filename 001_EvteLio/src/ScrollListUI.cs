/*
 * Turns mouse wheel, clicks and drags into commands for a ScrollListController, using a state
 * machine so that only one gesture is handled at a time. A wheel step or a click on a non-centered
 * item scrolls to an index. A press released within half a second is a flick that moves one step.
 * A press held longer becomes a drag that sets the controller's free speed from pointer movement
 * and, on release, either flicks or snaps to the nearest item. Finish runs every frame and returns
 * the machine to Ready once the controller is no longer scrolling to an index.
 */
using GarroTix.Core;
using UnityEngine;

public class ScrollListUI : MonoBehaviour
{
	public ScrollListController controller;

	public GameObject raycastsObject;

	public int axisIndex = 1;

	public int direction = 1;

	public GUIScreens currentScreen;

	private bool inputEnabled = true;

	private FiniteStateMachine stateMachine;

	private Vector3 lastSavedPos;

	private float fastFlickTime = 0.5f;

	private float flickAfterDragTime = 0.25f;

	private float dragSpeed = 0.5f;

	private float touchTime;

	private float dragStopTimer;

	private float dif;

	private float dragStopDuration = 0.13f;

	private float statTime;

	private Vector2 lastMousePosition;

	private float firstTouch;

	private int touchStartedAtIndex = -1;

	private bool iPhoneMode;

	private ScrollListUI.States State
	{
		get
		{
			// Reports Invalid until InitScrollList has built the machine, and every phase waits
			// for Ready or a specific state, so input does nothing before then.
			if (this.stateMachine == null)
			{
				return ScrollListUI.States.Invalid;
			}
			return (ScrollListUI.States)this.stateMachine.GetCurrentState();
		}
	}

	
	public void DisableInput()
	{
		this.inputEnabled = false;
	}

	
	public void EnableInput()
	{
		this.inputEnabled = true;
	}

	
	private void InitScrollList()
	{
		this.stateMachine = new FiniteStateMachine();
		this.stateMachine.AddStates(typeof(ScrollListUI.States));
		this.stateMachine.AddStateTransition(ScrollListUI.States.Ready, ScrollListUI.States.ScrollingToIndex, ScrollListUI.Transitions.ScrollToIndex);
		this.stateMachine.AddStateTransition(ScrollListUI.States.ScrollingToIndex, ScrollListUI.States.Ready, ScrollListUI.Transitions.ScrollToIndexDone);
		this.stateMachine.AddStateTransition(ScrollListUI.States.Ready, ScrollListUI.States.Flicking, ScrollListUI.Transitions.Touched);
		this.stateMachine.AddStateTransition(ScrollListUI.States.Flicking, ScrollListUI.States.ProcessingFastFlick, ScrollListUI.Transitions.ReleasedFast);
		this.stateMachine.AddStateTransition(ScrollListUI.States.Flicking, ScrollListUI.States.Ready, ScrollListUI.Transitions.FlickCanceled);
		this.stateMachine.AddStateTransition(ScrollListUI.States.Flicking, ScrollListUI.States.ScrollingToIndex, ScrollListUI.Transitions.FlickToIndex);
		this.stateMachine.AddStateTransition(ScrollListUI.States.ProcessingFastFlick, ScrollListUI.States.Ready, ScrollListUI.Transitions.FastFlickDone);
		this.stateMachine.AddStateTransition(ScrollListUI.States.Ready, ScrollListUI.States.ProcessingFastFlick, ScrollListUI.Transitions.KeyboardFlicking);
		this.stateMachine.AddStateTransition(ScrollListUI.States.Flicking, ScrollListUI.States.ProcessingDrag, ScrollListUI.Transitions.DragStart);
		this.stateMachine.AddStateTransition(ScrollListUI.States.ProcessingDrag, ScrollListUI.States.ProcessingAfterDrag, ScrollListUI.Transitions.DragStop);
		this.stateMachine.AddStateTransition(ScrollListUI.States.ProcessingDrag, ScrollListUI.States.ProcessingFastFlick, ScrollListUI.Transitions.DragToFlick);
		this.stateMachine.AddStateTransition(ScrollListUI.States.ProcessingAfterDrag, ScrollListUI.States.Ready, ScrollListUI.Transitions.AfterDragDone);
		this.stateMachine.SetCurrentState(ScrollListUI.States.Ready);
	}

	
	private void DoDrag(float dif)
	{
		if (dif < 0f)
		{
			this.dragStopTimer = 0f;
			// Speed follows the pointer's per-frame movement: dif -10 with direction 1 gives speed
			// 0.5 * 10 = 5, and dif +10 gives -5.
			this.controller.Speed = this.dragSpeed * (float)this.direction * Mathf.Abs(dif);
		}
		else if (dif > 0f)
		{
			this.dragStopTimer = 0f;
			this.controller.Speed = -this.dragSpeed * (float)this.direction * Mathf.Abs(dif);
		}
		else
		{
			// A still pointer keeps the last speed until it has been still for more than 0.13
			// seconds; then the list stops while the button is still held.
			this.dragStopTimer += Time.deltaTime;
			if (this.dragStopTimer > this.dragStopDuration)
			{
				this.controller.Speed = 0f;
			}
		}
		if (!this.controller.Scrolling)
		{
			this.controller.StartScroll();
		}
	}

	
	private void StopDrag()
	{
		this.controller.StopScroll();
		// Ending a long drag snaps the list onto whichever object is nearest the center.
		this.controller.ScrollToIndex(this.controller.GetNearestIndex());
	}

	
	private void Update()
	{
		if (!this.inputEnabled)
		{
			return;
		}
		if (GUIControllerObsolete.Instance.State != GUIController.States.Idle || GUIControllerObsolete.Instance.CurrentScreen != this.currentScreen)
		{
			return;
		}
		// Only one input branch runs per frame, and wheel movement takes precedence over the mouse
		// button.
		float axis = Input.GetAxis("Mouse ScrollWheel");
		if (axis != 0f)
		{
			this.ScrollPhase(axis);
		}
		else if (Input.GetMouseButtonDown(0))
		{
			Vector2 position = Input.mousePosition;
			this.BeginPhase(position);
			this.statTime = 0f;
			this.lastMousePosition = position;
		}
		else if (Input.GetMouseButton(0))
		{
			Vector2 position2 = Input.mousePosition;
			this.MovePhase(position2);
			this.lastMousePosition = position2;
		}
		else if (Input.GetMouseButtonUp(0))
		{
			// The release position is the last one seen while the button was held, and its
			// difference from the first touch along the axis decides the flick direction.
			this.EndPhase(this.lastMousePosition[this.axisIndex] - this.firstTouch);
		}
		this.Finish();
	}

	
	private void ScrollPhase(float axisScroll)
	{
		if (axisScroll != 0f && this.State == ScrollListUI.States.Ready)
		{
			// The transition is applied before scrolling. When ScrollUp or ScrollDown has nothing
			// to do at an end of the list, Finish in the same frame returns to Ready.
			this.stateMachine.ApplyTransition(ScrollListUI.Transitions.ScrollToIndex);
			if (axisScroll > 0f)
			{
				this.controller.ScrollUp();
			}
			else if (axisScroll < 0f)
			{
				this.controller.ScrollDown();
			}
		}
	}

	
	private void BeginPhase(Vector2 position)
	{
		if (this.State == ScrollListUI.States.Ready)
		{
			this.touchStartedAtIndex = -1;
			Ray ray = GUIControllerObsolete.Instance.GUICamera.ScreenPointToRay(position);
			RaycastHit raycastHit;
			if (Physics.Raycast(ray, out raycastHit, float.PositiveInfinity) && raycastHit.collider.transform == this.raycastsObject.transform)
			{
				// The hit point is taken into the local space of the hit object's parent so it can
				// be compared with the objects' local positions.
				int nearestIndex = this.controller.GetNearestIndex(this.raycastsObject.transform.parent.InverseTransformPoint(raycastHit.point));
				if (!this.iPhoneMode)
				{
					if (nearestIndex != this.controller.CurrentIndex)
					{
						this.stateMachine.ApplyTransition(ScrollListUI.Transitions.ScrollToIndex);
						this.controller.ScrollToIndex(nearestIndex);
						return;
					}
				}
				else
				{
					this.touchStartedAtIndex = nearestIndex;
				}
				this.stateMachine.ApplyTransition(ScrollListUI.Transitions.Touched);
				this.touchTime = 0f;
				this.lastSavedPos[this.axisIndex] = (float)position[this.axisIndex];
				this.firstTouch = (float)position[this.axisIndex];
			}
		}
	}

	
	private void MovePhase(Vector2 position)
	{
		// dif is the pointer's movement along the axis since the previous frame, and it is updated
		// in every state.
		this.dif = (float)position[this.axisIndex] - this.lastSavedPos[this.axisIndex];
		this.lastSavedPos[this.axisIndex] = (float)position[this.axisIndex];
		this.touchTime += Time.deltaTime;
		if (this.State == ScrollListUI.States.Flicking)
		{
			// A press that stays in Flicking longer than 0.5 seconds becomes a drag. touchTime is
			// reset so that it then measures time spent dragging.
			if (this.touchTime > this.fastFlickTime)
			{
				this.stateMachine.ApplyTransition(ScrollListUI.Transitions.DragStart);
				this.touchTime = 0f;
			}
		}
		else if (this.State == ScrollListUI.States.ProcessingDrag)
		{
			this.DoDrag(this.dif);
		}
	}

	
	private void EndPhase(float sum)
	{
		if (this.State == ScrollListUI.States.Flicking)
		{
			if (this.iPhoneMode && this.touchStartedAtIndex != -1 && this.touchStartedAtIndex != this.controller.CurrentIndex)
			{
				this.stateMachine.ApplyTransition(ScrollListUI.Transitions.FlickToIndex);
				this.controller.ScrollToIndex(this.touchStartedAtIndex);
				return;
			}
			// A release with no movement, or one under 20 pixels in iPhoneMode, cancels the
			// gesture instead of flicking.
			if ((!this.iPhoneMode && sum == 0f) || (this.iPhoneMode && Mathf.Abs(sum) < 20f))
			{
				this.stateMachine.ApplyTransition(ScrollListUI.Transitions.FlickCanceled);
				return;
			}
			this.DoFlick(sum);
			this.stateMachine.ApplyTransition(ScrollListUI.Transitions.ReleasedFast);
		}
		else if (this.State == ScrollListUI.States.ProcessingDrag)
		{
			// Releasing within 0.25 seconds of the drag starting is treated as a one-step flick
			// instead of a snap.
			if (this.touchTime < this.flickAfterDragTime)
			{
				this.controller.StopScroll();
				this.DoFlick(sum);
				this.stateMachine.ApplyTransition(ScrollListUI.Transitions.DragToFlick);
			}
			else
			{
				this.stateMachine.ApplyTransition(ScrollListUI.Transitions.DragStop);
				this.StopDrag();
			}
		}
	}

	
	private void DoFlick(float sum)
	{
		// Moves one index per flick: with direction 1, a sum of -40 calls ScrollDown, and any
		// other sum calls ScrollUp.
		if ((float)this.direction * sum < 0f)
		{
			this.controller.ScrollDown();
		}
		else
		{
			this.controller.ScrollUp();
		}
	}

	
	private void Finish()
	{
		// Every in-progress state ends together once the controller's scroll-to-index finishes.
		if (!this.controller.ScrollingToIndex)
		{
			if (this.State == ScrollListUI.States.ProcessingAfterDrag)
			{
				this.stateMachine.ApplyTransition(ScrollListUI.Transitions.AfterDragDone);
			}
			else if (this.State == ScrollListUI.States.ProcessingFastFlick)
			{
				this.stateMachine.ApplyTransition(ScrollListUI.Transitions.FastFlickDone);
			}
			else if (this.State == ScrollListUI.States.ScrollingToIndex)
			{
				this.stateMachine.ApplyTransition(ScrollListUI.Transitions.ScrollToIndexDone);
			}
		}
	}

	private enum States
	{
		Ready,
		Flicking,
		ProcessingFastFlick,
		ProcessingDrag,
		ProcessingAfterDrag,
		ScrollingToIndex,
		Invalid
	}

	private enum Transitions
	{
		Touched,
		ReleasedFast,
		FastFlickDone,
		DragStart,
		DragStop,
		DragToFlick,
		AfterDragDone,
		ScrollToIndex,
		ScrollToIndexDone,
		KeyboardFlicking,
		FlickToIndex,
		FlickCanceled
	}
}
