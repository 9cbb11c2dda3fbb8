using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GarroTix.Core;
using GarroTix.NetworkedCombatSystem;

/// <summary>
/// Plays the result events of the model's actions one after another. The events of an action
/// arrive with CombatMessages.ModelUpdated; each is first offered to the event itself
/// (IResultEvent.HandleEvent returns true when it plays itself), else to its view, the EventView
/// named after it ("MoveOKEvent" -> MoveOKEventView). An event ends with EventFinished or with
/// CombatViewMessages.EventProcessingFinished carrying it; then the next one starts. An event
/// with no view, or one that runs longer than the safety timer allows, is ended at once. When
/// the queue runs dry the GameManager hands control on.
/// </summary>
public class EventManager : MonoBehaviour, IMessageSubscriber
{
	/// <summary>
	/// Seconds an event may take before it is ended by force.
	/// </summary>
	public float safetyTime = 60.0f;

	private static EventManager instance;

	private class QueuedEvent
	{
		public IAction Action;
		public IResultEvent Event;
	}

	private readonly Queue<QueuedEvent> queue = new Queue<QueuedEvent>();
	private readonly Dictionary<Type, ActivateItemEventSubview> subviews = new Dictionary<Type, ActivateItemEventSubview>();

	// views whose event is still played by a unit (async events) besides the current one
	private readonly List<KeyValuePair<IResultEvent, EventView>> asyncViews = new List<KeyValuePair<IResultEvent, EventView>>();

	private IResultEvent currentEvent;
	private EventView currentView;
	private bool processing;
	private bool safetyTimerEnabled = true;
	private float eventTime;

	public static EventManager Instance
	{
		get { return instance; }
	}

	private void Awake()
	{
		instance = this;
		List<int> types = new List<int>();
		types.Add((int)CombatMessages.ModelUpdated);
		types.Add((int)CombatViewMessages.EventProcessingFinished);
		MessageBroker.Instance.AddSubscriber(CombatViewQueues.Default, this, types);
	}

	protected void OnDestroy()
	{
		MessageBroker.Instance.RemoveSubscriber(this);
		if (instance == this)
			instance = null;
	}

	public void OnMessage(string queueName, Message message)
	{
		if (message.Is(CombatMessages.ModelUpdated))
		{
			List<IResultEvent> events = message.MessageObject as List<IResultEvent>;
			AddEvents(Combat.ActionResolver.CurrentAction, events);
		}
		else if (message.Is(CombatViewMessages.EventProcessingFinished))
		{
			EventFinished(message.MessageObject as IResultEvent);
		}
	}

	/// <summary>
	/// Queues the events of the action and starts playing them.
	/// </summary>
	public void AddEvents(IAction action, List<IResultEvent> events)
	{
		if (!processing)
		{
			processing = true;
			MessageBroker.Instance.SendMessage(CameraEventQueues.Default, this, CameraEventMessages.PreQueueModelExecution);
		}
		// the views of units the action brought are there before their events play
		if (GameManager.Instance != null)
			GameManager.Instance.CreateMissingUnitViews();
		if (events != null)
		{
			foreach (IResultEvent evt in events)
				queue.Enqueue(new QueuedEvent { Action = action, Event = evt });
		}
	}

	private void Update()
	{
		if (!processing)
			return;

		if (currentEvent != null)
		{
			if (safetyTimerEnabled)
			{
				eventTime += Time.deltaTime;
				if (eventTime > safetyTime)
				{
					Debug.LogError("Event " + currentEvent + " did not finish in " + safetyTime + " s. It is ended by force.");
					EventFinished(currentEvent);
				}
			}
			return;
		}

		// several events may end in one frame; each starts at most one new one per pass
		while (currentEvent == null && queue.Count > 0)
			StartEvent(queue.Dequeue());

		if (currentEvent == null && queue.Count == 0)
			FinishQueue();
	}

	private void StartEvent(QueuedEvent queued)
	{
		currentEvent = queued.Event;
		currentView = null;
		eventTime = 0;
		IResultEvent evt = queued.Event;

		if (evt.HandleEvent(queued.Action))
			return;

		string id = evt.GetType().Name;
		if (id.EndsWith("Event"))
			id = id.Substring(0, id.Length - "Event".Length);
		if (Type.GetType(id + "EventView") == null)
		{
			// the event has nothing to show
			EventFinished(evt);
			return;
		}

		EventView view = EventView.CreateInstance(id);
		currentView = view;
		view.HandleEvent(queued.Action, evt);
	}

	/// <summary>
	/// Ends the event; only the event being played moves the queue on.
	/// </summary>
	public void EventFinished(IResultEvent evt)
	{
		if (currentEvent == null || (evt != null && evt != currentEvent))
			return;

		if (currentView != null)
		{
			if (IsUnitAsyncEvent(currentEvent))
				asyncViews.Add(new KeyValuePair<IResultEvent, EventView>(currentEvent, currentView));
			else
				currentView.Cleanup();
		}
		currentEvent = null;
		currentView = null;
	}

	private void FinishQueue()
	{
		processing = false;
		MessageBroker.Instance.SendMessage(CameraEventQueues.Default, this, CameraEventMessages.PostQueueModelExecution);
		if (GameManager.Instance != null)
			GameManager.Instance.EventsProcessed();
	}

	private static bool IsUnitAsyncEvent(IResultEvent evt)
	{
		foreach (UnitManager um in UnitManager.All)
		{
			if (um.AsyncEvent == evt)
				return true;
		}
		return false;
	}

	public IResultEvent GetCurrentEvent()
	{
		return currentEvent;
	}

	/// <summary>
	/// Whether attack events wait in the queue.
	/// </summary>
	public bool HasAttackEvents()
	{
		foreach (QueuedEvent queued in queue)
		{
			if (queued.Event is AttackEvent)
				return true;
		}
		return false;
	}

	/// <summary>
	/// The view of type T that still plays: the current event's or one a unit plays on.
	/// </summary>
	public T GetSyncView<T>() where T : EventView
	{
		if (currentView is T)
			return (T)currentView;
		asyncViews.RemoveAll(pair =>
		{
			if (IsUnitAsyncEvent(pair.Key))
				return false;
			pair.Value.Cleanup();
			return true;
		});
		foreach (KeyValuePair<IResultEvent, EventView> pair in asyncViews)
		{
			if (pair.Value is T)
				return (T)pair.Value;
		}
		return null;
	}

	public void EnableSafetyTimer()
	{
		safetyTimerEnabled = true;
		eventTime = 0;
	}

	public void DisableSafetyTimer()
	{
		safetyTimerEnabled = false;
	}

	#region subviews

	/// <summary>
	/// The one subview of the type.
	/// </summary>
	public T GetSubview<T>() where T : ActivateItemEventSubview
	{
		return (T)GetSubview(typeof(T));
	}

	/// <summary>
	/// The subview named by the class; null for an unknown name.
	/// </summary>
	public ActivateItemEventSubview GetSubview(string className)
	{
		Type type = string.IsNullOrEmpty(className) ? null : Type.GetType(className);
		if (type == null || !typeof(ActivateItemEventSubview).IsAssignableFrom(type))
		{
			Debug.LogError("Unknown event subview: " + className);
			return null;
		}
		return GetSubview(type);
	}

	/// <summary>
	/// The subview the weapon kit names as its view class.
	/// </summary>
	public ActivateItemEventSubview GetSubview(WeaponKit kit)
	{
		if (kit == null)
			return null;
		return GetSubview(kit.ViewClass);
	}

	private ActivateItemEventSubview GetSubview(Type type)
	{
		ActivateItemEventSubview subview;
		if (!subviews.TryGetValue(type, out subview) || subview == null)
		{
			subview = gameObject.GetComponent(type) as ActivateItemEventSubview;
			if (subview == null)
				subview = gameObject.AddComponent(type) as ActivateItemEventSubview;
			subviews[type] = subview;
		}
		return subview;
	}

	#endregion

	/// <summary>
	/// Drops the queue and the views (a new game or a loaded state).
	/// </summary>
	public void Cleanup()
	{
		queue.Clear();
		foreach (KeyValuePair<IResultEvent, EventView> pair in asyncViews)
			pair.Value.Cleanup();
		asyncViews.Clear();
		if (currentView != null)
			currentView.Cleanup();
		currentEvent = null;
		currentView = null;
		processing = false;
	}
}
