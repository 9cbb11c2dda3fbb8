using GarroTix.Core;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;
using System.Collections;
using UnityEngine;

/// <summary>
/// OverwatchModeSwitchedEventView. Custom visual resolution for OverwatchModeSwitchedEvent.
/// </summary>
public class OverwatchModeSwitchedEventView : EventView
{
    /// <summary>
    /// Internal OverwatchModeSwitchedEvent field.
    /// </summary>
    private OverwatchModeSwitchedEvent evt;

    /// <summary>
    /// Class constructor.
    /// </summary>
    public OverwatchModeSwitchedEventView() : base()
    {
    }

    /// <summary>
    /// See base class' documentation.
    /// </summary>
    public override void HandleEvent(IAction action, IResultEvent e)
    {
        evt = e as OverwatchModeSwitchedEvent;
        EventManager.Instance.StartCoroutine(Process());
    }

    /// <summary>
    /// Default processing procedure for OverwatchModeSwitchedEvent.
    /// If the event targets an AI, meaning that the evt.PlayAsync field is set to true, the event is
    /// finished as soon as the corresponding AI's UnitManager starts playing its animation. Thus, other
    /// parts of the game can intersect with it. An example is the unit's AI when it performs an attack
    /// as a result of a counter.
    /// </summary>
    private IEnumerator Process()
    {
        UnitManager um = UnitManager.GetInstance(evt.Unit);

        // A unit whose animator is turned off skips voice and effects and finishes straight away.
        if (!um.Animator.Animate)
        {
            MessageBroker.Instance.SendMessage(CombatViewQueues.Default, this, CombatViewMessages.EventProcessingFinished, evt);
            yield break;
        }

        float length = 0.0f;
        // Voice comes only when a stance starts; stopping a stance is silent.
        if (evt.Overwatch)
        {
            VoiceOverAudioManager.Instance.PlayRandomVoiceOver(VoiceOverAudioManager.VoiceOverType.Overwatch);
        }
        else if (evt.Guard)
        {
            VoiceOverAudioManager.Instance.PlayRandomVoiceOver(VoiceOverAudioManager.VoiceOverType.Guard);
        }

        if (evt.Guard)
        {
            AnimationState state = um.Animator.CrossFade(AnimationActions.StartGuard, 0, 0.2f, 1.0f);
            length = state.length;
        }
        else if (evt.Overwatch)
        {
            AnimationState state = um.Animator.CrossFade(AnimationActions.StartOverwatch, 0, 0.2f, 1.0f);
            length = state.length;
        }
        else if (evt.StopGuard)
        {
            AnimationState state = um.Animator.CrossFade(AnimationActions.StopGuard, 0, 0.2f, 1.0f);
            length = state.length;
        }
        else if (evt.StopOverwatch)
        {
            AnimationState state = um.Animator.CrossFade(AnimationActions.StopOverwatch, 0, 0.2f, 1.0f);
            length = state.length;
        }

        SHWeapon weapon = evt.Unit.GetRangeWeapon();
        if (weapon != null)
        {
            if (weapon.Id == WeaponKitID.AssaultCannon.ToString() ||
                weapon.Id == WeaponKitID.AssaultCannonMod1.ToString() ||
                weapon.Id == WeaponKitID.AssaultCannonMod2.ToString())
            {
                ACWeaponFX fx = um.WeaponManager.GetWeaponFX<ACWeaponFX>(weapon);
                // The cannon spins while on overwatch and stops otherwise, since the flag is false
                // for guard or stopping.
                fx.UpdateSpinningState(evt.Overwatch);
                fx.StartOverwatchFX();
            }
        }

        if (weapon != null)
        {
            if (weapon.Id == WeaponKitID.StormBolter.ToString() ||
                weapon.Id == WeaponKitID.StormBolterMod1.ToString() ||
                weapon.Id == WeaponKitID.StormBolterMod2.ToString() ||
                weapon.Id == WeaponKitID.CombiFlamerBolter.ToString() ||
                weapon.Id == WeaponKitID.CombiFlamerBolterMod1.ToString() ||
                weapon.Id == WeaponKitID.CombiFlamerBolterMod2.ToString() ||
                weapon.Id == WeaponKitID.CombiMeltaBolter.ToString() ||
                weapon.Id == WeaponKitID.CombiMeltaBolterMod1.ToString() ||
                weapon.Id == WeaponKitID.CombiMeltaBolterMod2.ToString() ||
                weapon.Id == WeaponKitID.CombiPlasmaBolter.ToString() ||
                weapon.Id == WeaponKitID.CombiPlasmaBolterMod1.ToString() ||
                weapon.Id == WeaponKitID.CombiPlasmaBolterMod2.ToString())
            {
                SBWeaponFX fx = um.WeaponManager.GetWeaponFX<SBWeaponFX>(weapon);
                fx.StartOverwatchFX();
            }
        }

        // Async events are reported finished before the animation, so the next event can overlap
        // it.
        if (evt.PlayAsync)
        {
            MessageBroker.Instance.SendMessage(CombatViewQueues.Default, this, CombatViewMessages.EventProcessingFinished, evt);
        }

        // Idle starts 0.3 s before the stance animation ends; e.g. a 1.0 s clip waits 0.7 s. With
        // no stance change, length is 0 and the wait is negative, so it ends at once.
        yield return new WaitForSeconds(length - 0.3f);
        um.Animator.AnimateIdle();
        um.Animator.SkipDefaultIdle();
        
        if (!evt.PlayAsync)
        {
            MessageBroker.Instance.SendMessage(CombatViewQueues.Default, this, CombatViewMessages.EventProcessingFinished, evt);
        }
    }
}
