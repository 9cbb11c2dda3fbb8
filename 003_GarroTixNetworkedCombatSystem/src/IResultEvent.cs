using System;

namespace GarroTix.NetworkedCombatSystem{

  /// <summary>
  /// Provide a common interface for any class that has a handle event method.
  /// </summary>
  public interface IResultEvent{
    /// <summary>
    /// Handles the event
    /// </summary>
    /// <returns><c>true</c>, if event was handled, <c>false</c> otherwise.</returns>
    /// <param name="action">Action.</param>
    bool HandleEvent(IAction action);
  }

}
