/*
 * Result event that plays the unjam voice-over and the weapon's jam/unjam sound, then reports the
 * event finished.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;

using GarroTix.NetworkedCombatSystem;

namespace GarroTix.NetworkedCombatSystem
{
  [Serializable]
  public class UnjamEvent : BaseEvent, IResultEvent
  {
    #region Serialization Stuff
    protected UnjamEvent(SerializationInfo info, StreamingContext context)
        : base(info, context) { }
    #endregion

    #region Initialisation
    public UnjamEvent(GarroTix.NetworkedCombatSystem.Model.SHUnit unit, SHWeapon weapon)
    {
      Unit = unit;
      Weapon = weapon;
    } 
    #endregion

    #region Methods
    /// <summary>
    /// There is no yield before the end, so StartCoroutine runs the whole body, EventFinished
    /// included, within the HandleEvent call.
    /// </summary>
    private IEnumerator Process()
    {
      VoiceOverAudioManager.Instance.PlayRandomVoiceOver(global::VoiceOverAudioManager.VoiceOverType.BolterUnjam);
      // With no weapon only the voice-over plays; the sound is also skipped when the weapon has no
      // SBWeaponFX.
      if (Weapon != null)
      {
        UnitManager um = UnitManager.GetInstance(Unit);
        SBWeaponFX fx = um.WeaponManager.GetWeaponFX<SBWeaponFX>(Weapon);
        if (fx != null) fx.PlayJamUnjamSfx(false);
      }


      EventManager.Instance.EventFinished(this);
      yield break;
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
