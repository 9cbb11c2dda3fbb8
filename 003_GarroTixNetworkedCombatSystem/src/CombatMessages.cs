/*
 * Lists combat message identifiers; ModelUpdated is the only one defined.
 */
using GarroTix.Core;
using UnityEngine;

namespace GarroTix.NetworkedCombatSystem{
  public enum CombatMessages{
    ModelUpdated
  }

}
