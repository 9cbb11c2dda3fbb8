/*
 * Lays out objects along one axis at fixed spacing around a center point and moves them together,
 * either freely at Speed after StartScroll or toward a chosen index. InitScrollList gathers
 * transforms and item components. ArrangeObjects snaps positions and informs the items and an
 * optional dispatcher. Update moves every object each frame while scrolling is on.
 */
using System.Collections;
using UnityEngine;

public class ScrollListController : MonoBehaviour
{
	public GUIScreens currentScreen;

	public Vector3 movingAxis = -Vector3.up;

	public float offset = 0.7f;

	public float scrollSpeed = 1f;

	public float scrollToIndexSpeed = 3f;

	public float sideTolerance = 0.5f;

	public Transform centerPosition;

	public GameObject[] objects;

	private ArrayList objTransforms = new ArrayList();

	private ArrayList items = new ArrayList();

	private IScrollListDispatcher scrollListDispatcher;

	private int currentIndex = -1;

	private int axisIndex;

	private bool scrolling;

	private float direction;

	private float speed;

	private Vector3 leftPosition;

	private Vector3 rightPosition;

	private int targetIndex;

	private float currentPos;

	private float targetPos;

	private bool scrollingToIndex;

	public int CurrentIndex
	{
		get
		{
			return this.currentIndex;
		}
	}

	public float Speed
	{
		get
		{
			return this.speed;
		}
		set
		{
			this.speed = value;
		}
	}

	public float Direction
	{
		get
		{
			return this.direction;
		}
	}

	public bool Scrolling
	{
		get
		{
			return this.scrolling;
		}
	}

	
	private void InitScrollList(int ind)
	{
		// Both lists are rebuilt in the order of objects, and every later lookup indexes them by
		// that same position.
		this.objTransforms.Clear();
		this.items.Clear();
		this.scrollListDispatcher = (this.gameObject.GetComponent(typeof(IScrollListDispatcher)) as IScrollListDispatcher);
		// Maps the axis to a vector component: left/right use x (0), up/down use y (1), and any
		// other axis uses z (2); the default -up gives 1.
		if (this.movingAxis == Vector3.right || this.movingAxis == -Vector3.right)
		{
			this.axisIndex = 0;
		}
		else if (this.movingAxis == Vector3.up || this.movingAxis == -Vector3.up)
		{
			this.axisIndex = 1;
		}
		else
		{
			this.axisIndex = 2;
		}
		foreach (GameObject gameObject in this.objects)
		{
			gameObject.SendMessage("UpdateIcon", null, SendMessageOptions.DontRequireReceiver);
			this.objTransforms.Add(gameObject.transform);
			this.items.Add(gameObject.GetComponent(typeof(IScrollListItem)));
		}
		this.currentIndex = ind;
		this.speed = this.scrollSpeed;
		this.ArrangeObjects();
	}

	
	private void ArrangeObjects()
	{
		for (int i = 0; i < this.objects.Length; i++)
		{
			Transform transform = this.objTransforms[i] as Transform;
			// Places item i at its slot distance from the current index: offset 0.7, movingAxis
			// -up, currentIndex 2 and i 4 give center plus (0, -1.4, 0).
			Vector3 vector = this.movingAxis * this.offset * (float)(i - this.currentIndex);
			transform.localPosition = this.centerPosition.localPosition + vector;
			(this.items[i] as IScrollListItem).AjustView(this, this.currentIndex, i, true);
		}
		if (this.scrollListDispatcher != null)
		{
			this.scrollListDispatcher.CurrentIndex(this.currentIndex);
		}
	}

	
	public int GetNearestIndex()
	{
		return this.GetNearestIndex(this.centerPosition.localPosition);
	}

	
	public int GetNearestIndex(Vector3 position)
	{
		float nearestDistance = float.MaxValue;
		int result = -1;
		for (int i = 0; i < this.objects.Length; i++)
		{
			Vector3 flatPosition = position;
			// The x component is dropped from both points before projecting onto the axis. The
			// strict comparison keeps the lower index on ties, and -1 is returned when there are
			// no objects.
			flatPosition[0] = 0f;
			Vector3 localPosition = (this.objTransforms[i] as Transform).localPosition;
			localPosition[0] = 0f;
			Vector3 positionOnAxis = Vector3.Project(flatPosition, this.movingAxis);
			Vector3 itemOnAxis = Vector3.Project(localPosition, this.movingAxis);
			float distance = Vector3.Distance(positionOnAxis, itemOnAxis);
			if (distance < nearestDistance)
			{
				nearestDistance = distance;
				result = i;
			}
		}
		return result;
	}

	
	public bool ScrollingToIndex
	{
		get
		{
			return this.scrollingToIndex;
		}
	}

	
	public void ScrollUp()
	{
		if (this.scrollingToIndex)
		{
			return;
		}
		int ind = this.currentIndex + 1;
		if (ind >= this.objects.Length)
		{
			ind = this.objects.Length - 1;
		}
		this.ScrollToIndex(ind);
	}

	
	public void ScrollDown()
	{
		if (this.scrollingToIndex)
		{
			return;
		}
		int ind = this.currentIndex - 1;
		if (ind < 0)
		{
			ind = 0;
		}
		this.ScrollToIndex(ind);
	}

	
	public void ScrollToIndex(int ind)
	{
		if (this.scrollingToIndex)
		{
			return;
		}
		if (ind < 0 || ind > this.objects.Length - 1)
		{
			return;
		}
		this.currentPos = (this.objTransforms[ind] as Transform).localPosition[this.axisIndex];
		this.targetPos = this.centerPosition.localPosition[this.axisIndex];
		float num = this.targetPos - this.currentPos;
		// An item already at the center starts no scroll, so scrollingToIndex stays false and no
		// rearrangement happens.
		if (num == 0f)
		{
			return;
		}
		// Speed takes only the sign of the gap. With the default -up axis, an item at y 1.4 and
		// the center at 0 give a gap of -1.4 and a speed of +3, which moves the objects along -up
		// toward the center.
		this.speed = -this.scrollToIndexSpeed * num / Mathf.Abs(num);
		this.scrollingToIndex = true;
		this.targetIndex = ind;
		this.StartScroll();
	}

	
	public void StartScroll()
	{
		// Bounds for free scrolling are the first item's position when the last is centered and
		// the last item's position when the first is centered, each pushed outward by
		// sideTolerance. With five objects, offset 0.7, tolerance 0.5, axis -up and center 0, they
		// are y 3.3 and y -3.3.
		Vector3 vector = this.movingAxis * this.offset * (float)(0 - this.objects.Length + 1) + this.centerPosition.localPosition;
		Vector3 vector2 = this.movingAxis * this.offset * (float)(this.objects.Length - 1) + this.centerPosition.localPosition;
		this.leftPosition = vector - this.movingAxis * this.sideTolerance;
		this.rightPosition = vector2 + this.movingAxis * this.sideTolerance;
		this.scrolling = true;
	}

	
	public void StopScroll()
	{
		this.scrolling = false;
	}

	
	private void Update()
	{
		if (this.scrolling)
		{
			float d = Time.deltaTime * this.speed;
			if (this.scrollingToIndex)
			{
				Vector3 localPosition = (this.objTransforms[this.targetIndex] as Transform).localPosition;
				float num = localPosition[this.axisIndex];
				// Checked before moving, so the target stops within one frame step, and
				// ArrangeObjects then snaps every object exactly onto its slot and reports the new
				// index.
				if (this.speed == 0f || Mathf.Abs(num - this.targetPos) <= Mathf.Abs(d))
				{
					this.StopScroll();
					this.scrollingToIndex = false;
					this.currentIndex = this.targetIndex;
					this.ArrangeObjects();
					return;
				}
			}
			else
			{
				Vector3 vector = d * this.movingAxis + (this.objTransforms[0] as Transform).localPosition;
				Vector3 vector2 = d * this.movingAxis + (this.objTransforms[this.objects.Length - 1] as Transform).localPosition;
				// Free scrolling ends when this frame's step would carry the first item past
				// leftPosition or the last item past rightPosition, and nothing moves on that
				// frame.
				if (vector[this.axisIndex] > this.leftPosition[this.axisIndex] || vector2[this.axisIndex] < this.rightPosition[this.axisIndex])
				{
					this.scrolling = false;
					return;
				}
			}
			foreach (object obj in this.objTransforms)
			{
				Transform transform = (Transform)obj;
				transform.localPosition += d * this.movingAxis;
			}
			// During motion, items are highlighted against the object nearest the center, while
			// currentIndex and the dispatcher change only when ArrangeObjects runs.
			int nearestIndex = this.GetNearestIndex();
			int itemIndex = 0;
			foreach (GameObject itemObject in this.objects)
			{
				(this.items[itemIndex] as IScrollListItem).AjustView(this, nearestIndex, itemIndex, false);
				itemIndex++;
			}
		}
	}
}
