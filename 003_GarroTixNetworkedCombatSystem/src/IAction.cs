using System;
using GarroTix.Core;

namespace GarroTix.NetworkedCombatSystem{
  /// <summary>
  /// Action interface
  /// </summary>
  public interface IAction {

    /// <summary>
    /// Executes this instance.
    /// </summary>
    void Execute();

        /// <summary>
    /// Execute a nested action
    /// </summary>
    void ExecuteNested();


    /// <summary>
    /// Gets the sender.
    /// </summary>
    /// <value>The sender.</value>
    Player Sender { get; }

    /// <summary>
    /// Gets the unit.
    /// </summary>
    /// <value>The unit.</value>
    GameUnit Unit { get; }

    /// <summary>
    /// Can other players do their turns after this action
    /// </summary>
    bool AllowsOtherPlayerTurn();

  }
}
