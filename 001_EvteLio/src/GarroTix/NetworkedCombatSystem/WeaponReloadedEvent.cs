/*
 * Result event that plays a unit's reload animation with matching weapon effects, returns the unit
 * to idle, then reports the event finished.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;

using UnityEngine;

using GarroTix.NetworkedCombatSystem;

namespace GarroTix.NetworkedCombatSystem
{
  [Serializable]
  public class WeaponReloadedEvent: BaseEvent, IResultEvent
  {
    #region Serialization Stuff
    protected WeaponReloadedEvent(SerializationInfo info, StreamingContext context) : base(info, context){}
    #endregion

    #region Initialisation
    public WeaponReloadedEvent(GarroTix.NetworkedCombatSystem.Model.SHUnit unit, SHWeapon weapon)
    {
      Unit = unit;
      Weapon = weapon;
    }
    #endregion

    #region Methods
    /// <summary>
    /// When an ACWeaponFX exists, its Reload fires at the animation's midpoint: for a 2-second clip
    /// it fires after 1 second, and the coroutine continues after 2. Without one, a warning is
    /// logged and nothing waits.
    /// </summary>
    private IEnumerator Process()
    {
      UnitManager unitManager = UnitManager.GetInstance(Unit);
      AnimationState animState = unitManager.Animator.PlayWeapon(AnimationActions.Reload, Weapon);
      ACWeaponFX fx = unitManager.WeaponManager.GetWeaponFX<ACWeaponFX>(Weapon);
      if (fx == null) { Debug.LogWarning("No reload fx found for weapon " + Weapon.Name); }
      else
      {
        yield return new WaitForSeconds(animState.length * 0.5f);
        fx.Reload();
        yield return new WaitForSeconds(animState.length * 0.5f);
      }

      SBWeaponFX sfx = unitManager.WeaponManager.GetWeaponFX<SBWeaponFX>(Weapon);
      if (sfx != null)
      {
        sfx.PlayJamUnjamSfx(false);
      }

      // The HFWeaponFX lookup runs only when neither of the other two effects was found.
      if (sfx == null && fx == null) //assume it is a flamer
      {
        HFWeaponFX flamerSfx = unitManager.WeaponManager.GetWeaponFX<HFWeaponFX>(Weapon);
        if (flamerSfx != null) flamerSfx.Reload();
      }

      unitManager.Animator.AnimateIdle();
      unitManager.Animator.SkipDefaultIdle();

      // Reported last, after the idle animation has been set.
      EventManager.Instance.EventFinished(this);
    }

    public override bool HandleEvent(IAction action)
    {
      EventManager.Instance.StartCoroutine(Process());
      return true;
    }
    #endregion

    #region Properties
    public GarroTix.NetworkedCombatSystem.Model.SHUnit Unit { get; private set; }
    public SHWeapon Weapon { get; private set; }
    #endregion
  }
}
