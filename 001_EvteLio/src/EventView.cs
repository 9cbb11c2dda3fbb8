using UnityEngine;
using System;


using GarroTix.NetworkedCombatSystem;

/// <summary>
/// Subview that allows you to handle an event
/// </summary>
public abstract class EventView
{	
	private static readonly string Postfix = "EventView";
	
	/// <summary>
	/// Creates an instance of a subview
	/// </summary>
	/// <returns>
	/// View instance
	/// </returns>
	public static EventView CreateInstance(String weaponId)
	{
		// Builds "<id>EventView" (the views are global types); with id "MoveOK" it resolves
		// MoveOKEventView. An unknown id yields a null type and Activator then throws.
		string subviewClassName = weaponId + Postfix;

		Type type = Type.GetType(subviewClassName);

		return Activator.CreateInstance(type) as EventView;
	}
	
	/// <summary>
	/// Handles the event
	/// </summary>
	/// <param name="evt">
	/// A <see cref="Event"/>
	/// </param>
	public abstract void HandleEvent(IAction action, IResultEvent evt);

    /// <summary>
    /// This method is called in each frame's update.
    /// </summary>
    public virtual void UpdateEvent()
    {
    }

    /// <summary>
    /// This method is used in LateUpdate and OnGui.
    /// </summary>
    public virtual void LateUpdateEvent()
    {
    }
	
	/// <summary>
	/// Cleanup method to be executed when the object is removed.
	/// </summary>
	public virtual void Cleanup()
	{
		
	}
}
