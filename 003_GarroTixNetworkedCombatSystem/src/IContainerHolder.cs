/*
 * Contract for objects that expose an ObjectContainer together with a name.
 */
using GarroTix.Core;

namespace GarroTix.NetworkedCombatSystem{
  public interface IContainerHolder{
    // Accessors
    ObjectContainer Container { get; }
    string Name { get; }
  }
}
