/*
 * Chooses and starts the animation for an attack result, then ends it. HandleEvent announces the
 * attack and reveals a Faction2 attacker that targets a unit. It then picks a subview from the
 * special type, the burn flags or the weapon kit, and starts that subview's AnimateAttack on
 * EventManager. With no subview it finishes at once. The static finish methods do the closing
 * steps, and AttackFinishedCoroutine sends EventProcessingFinished only after target visibility
 * and the attacker's upper-body turn are restored.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Game;

using EvteLio.SpaceHulk.GUI;
using GarroTix.Core;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;


/// <summary>
/// Event that occurs when one or several units try to attack another unit.
/// Handles the animation for the attack and the target reactions.
/// </summary>
public class AttackEventView : EventView
{
	private AttackEvent attackEvent;
	
	private UnitManager um;
	
	public AttackEventView() : base()
	{
	}
	
	public override void HandleEvent(IAction action, IResultEvent evt)
	{
		// Sent before any subview lookup, so it goes out even when the event ends with no
		// animation.
		MessageBroker.Instance.SendMessage(CombatViewQueues.Default, this, CombatViewMessages.AttackOccured);
		attackEvent = evt as AttackEvent;
		
		ActivateItemEventSubview subview = null;
		// An object unit with no weapon has its kit looked up by its object id. It is also left
		// out of the turn toward the target below.
		bool objectAttacker = attackEvent.Attacker != null && attackEvent.Attacker.ObjectUnit;
		if (attackEvent.Attacker != null && attackEvent.Attacker.Faction == UnitFaction.Faction2)
		{
			UnitManager um = UnitManager.GetInstance(attackEvent.Attacker);
			if (attackEvent.MainTarget != null && attackEvent.MainTarget.IsUnit())
			{
				attackEvent.Attacker.Visibility = UnitVisibility.Visible;
				um.UpdateVisiblity();
			}
		}
		
		// Flame zones start their own animation and return here. That skips the camera pan, the
		// attacker turn and the immediate finish below.
		if (attackEvent.SpecialType == AttackEvent.SpecialAttackType.ZoneFlamed)
		{
			subview = EventManager.Instance.GetSubview<HFWeaponEventSubview>();
			EventManager.Instance.StartCoroutine(subview.AnimateAttack(attackEvent));
			return;
		}
		else if (attackEvent.Attacker != null && attackEvent.SpecialType == AttackEvent.SpecialAttackType.Psychic)
		{
			// play cast effect
			UnitManager attackerUM = UnitManager.GetInstance(attackEvent.Attacker);
			// The cast effect starts before the subview is chosen. A psychic attack with no
			// HandlerClass falls back to the psychic storm subview.
			attackerUM.PlayLibrarianAttackFX(1.06f);

			// Support psychic powers.
			if (string.IsNullOrEmpty(attackEvent.HandlerClass))
			{
				subview = EventManager.Instance.GetSubview<PsychicStormEventSubview>();
			}
			else
			{
				subview = EventManager.Instance.GetSubview(attackEvent.HandlerClass);
			}
		}
		else if (attackEvent.SpecialType == AttackEvent.SpecialAttackType.Apothecary)
		{
			// Support apothecary drug application.
			if (!string.IsNullOrEmpty(attackEvent.HandlerClass))
			{
				// Apothecary has no default subview. Without HandlerClass the subview stays null
				// and the event finishes straight away below.
				subview = EventManager.Instance.GetSubview(attackEvent.HandlerClass);
			}
			else
			{
				Debug.LogError("Event handler class is not specified for the Apothecary attack !");
			}
		}
		else if (attackEvent.MoveBurn || attackEvent.FireWallBurn)
		{
			// move and firewall burn effects are handled by HF weapon event subview
			subview = EventManager.Instance.GetSubview<HFWeaponEventSubview>();		
		}
		else
		{
			// Example: an object attacker with Weapon null uses its object id as the kit id. Any
			// other attacker uses Weapon.Id.
			string weaponId = objectAttacker && attackEvent.Weapon == null ? attackEvent.Attacker.GetObjectId() : attackEvent.Weapon.Id;
			WeaponKit kit = WeaponKitsLoader.Instance.GetWeaponKit(weaponId);
			
			subview = EventManager.Instance.GetSubview(kit);
		}
		
		if (subview != null)
		{
			// If there is an attacker and the target is not a door,
			// pan the camera to the attacker model transform position.
			if (attackEvent.Attacker != null && !attackEvent.MoveBurn && !attackEvent.FireWallBurn &&
				SHModel.Instance.CurrentGameType != GameType.P2P &&
				!attackEvent.Attacker.OwnerPlayer.BelongsToMe() && !attackEvent.MainTarget.IsDoor())
			{
				// Reached only for another player's attacker outside P2P games, and not for burns
				// or door targets.
				UnitManager um = UnitManager.GetInstance(attackEvent.Attacker);
				CameraManager.Instance.OverviewCamera.PanTo(um.transform.position, false);
			}
			
			// This branch sends no finished message itself. AttackFinishedCoroutine is where one
			// is sent later.
			EventManager.Instance.StartCoroutine(subview.AnimateAttack(attackEvent));
			
			if (attackEvent.Attacker != null &&
				!attackEvent.CloseAttack &&
				attackEvent.SpecialType == AttackEvent.SpecialAttackType.Normal &&
				attackEvent.MainTarget != null &&
				!attackEvent.MainTarget.IsOnLadder() &&
				attackEvent.SpecialType != AttackEvent.SpecialAttackType.FeederTendrils &&
				!objectAttacker)
			{
				// A volatile attack turns the attacker only on its VolatileStart event.
				// AttackFinishedCoroutine uses the same test for the turn back.
				if (!attackEvent.Volatile || attackEvent.VolatileStart)
				{
					UnitManager attackerUM = UnitManager.GetInstance(attackEvent.Attacker);
					// Faction1 twists only the upper body, which AttackFinishedCoroutine turns
					// back. Other factions turn the whole body and get no turn back.
					if (attackerUM.Unit.Faction == UnitFaction.Faction1)
					{
						EventManager.Instance.StartCoroutine(attackerUM.SmoothUpperbodyTurnBeforeAttack(attackEvent.TargetTile));
					}
					else
					{
						EventManager.Instance.StartCoroutine(attackerUM.SmoothTurnBeforeAttack(attackEvent.TargetTile));
					}
				}
			}			
		}
		else
		{
			MessageBroker.Instance.SendMessage(CombatViewQueues.Default, this, CombatViewMessages.EventProcessingFinished, attackEvent);
		}
	}
	
	/// <summary>
	/// Finalized an attack.
	/// </summary>
	public static void AttackFinished(AttackEvent attackEvent)
	{
		// Move burns end here without a visibility update or a finished message from this method.
		if (attackEvent.MoveBurn)
		{
			return;
		}

		EventManager.Instance.StartCoroutine(AttackFinishedCoroutine(attackEvent));
	}

	private static IEnumerator AttackFinishedCoroutine(AttackEvent attackEvent)
	{

		if (attackEvent.Targets != null)
		{
			// Volatile attacks refresh Faction2 target visibility only on their VolatileEnd event.
			if (!attackEvent.Volatile || attackEvent.VolatileEnd)
			{
				foreach (AttackTarget attackTarget in attackEvent.Targets)
				{
					if (attackTarget.Unit != null && attackTarget.Unit.Faction == UnitFaction.Faction2)
					{
						UnitManager um = UnitManager.GetInstance(attackTarget.Unit);
						um.UpdateVisiblity();
					}
				}
			}

		}
		bool objectAttacker = attackEvent.Attacker != null && attackEvent.Attacker.ObjectUnit;
		// The yield holds the finished message until a living Faction1 ranged attacker has turned
		// back.
		if (!attackEvent.CloseAttack && attackEvent.Attacker != null && attackEvent.Attacker.Faction == UnitFaction.Faction1 && !attackEvent.Attacker.IsDead())
		{
			if (!attackEvent.Volatile || attackEvent.VolatileStart)
			{
				if (attackEvent.SpecialType == AttackEvent.SpecialAttackType.Normal && !objectAttacker)
				{
					UnitManager attacker = UnitManager.GetInstance(attackEvent.Attacker);
					yield return EventManager.Instance.StartCoroutine(attacker.SmoothUpperbodyTurnAfterAttack());
				}
			}
		}

		MessageBroker.Instance.SendMessage(CombatViewQueues.Default, attackEvent, CombatViewMessages.EventProcessingFinished, attackEvent);
	}

	/// <summary>
	/// Attackd the acid maw finished.
	/// </summary>
	public static void AttackAcidMawFinished()
	{
		// Acts on the event EventManager is currently processing, and does nothing if that is not
		// an attack.
		AttackEvent evt = EventManager.Instance.GetCurrentEvent() as AttackEvent;
		if (evt == null)
		{
			return;
		}
		HFWeaponEventSubview subview = EventManager.Instance.GetSubview<HFWeaponEventSubview>() as HFWeaponEventSubview;
		EventManager.Instance.StartCoroutine(subview.ProcessAcidMaw(evt));
	}

	/// <summary>
	/// Attackd the melee finished.
	/// </summary>
	public static IEnumerator AttackMeleeFinished(AttackEvent attackEvent)
	{
		SHUnit attackerUnit = attackEvent.Attacker;
		SHUnit defenderUnit = attackEvent.MainTarget.Unit;
		// Holds the longest DeathByHF clip played. It stays 0 when none plays, so the final wait
		// is zero seconds.
		float maxLength = 0.0f;
		bool acidMaw = false;
		// An acid maw attacker gets death handling at once and triggers the tile state refresh at
		// the end.
		if (attackEvent.Attacker != null && attackEvent.Attacker.ClassID == UnitClassID.GenestealerAcidMaw)
		{
			acidMaw = true;
			UnitManager targetUM = GameManager.Instance.GetUnitManager(attackerUnit);
			if (targetUM != null)
			{
				targetUM.OnDeathAnimation();
				if (attackerUnit.Faction == UnitFaction.Faction2) 
				{
					if (attackerUnit.ClassID == UnitClassID.GenestealerAcidMaw)
					{
						targetUM.Hit(attackEvent.Attacker, attackEvent.Weapon);
					}
					targetUM.StopEffects();
				}
			}
		}
		
		foreach (AttackTarget target in attackEvent.Targets)
		{
			SHUnit targetUnit = target.Unit;
			if (targetUnit == null)
			{
				continue;
			}
			UnitManager targetUM = GameManager.Instance.GetUnitManager(targetUnit);
			if (targetUM == null)
			{
				continue;
			}
			if (targetUnit.IsDead() && targetUnit.ClassID == UnitClassID.GenestealerAcidMaw)
			{
				acidMaw = true;
			}
			// A killed main target, or the attacker after a successful defence, gets death
			// handling without DeathByHF. Any other dead target plays DeathByHF and counts toward
			// maxLength.
			if (((attackEvent.MainTarget.Killed && targetUnit == defenderUnit) || (attackEvent.MainTarget.Defended && targetUnit == attackerUnit)))
			{
				targetUM.OnDeathAnimation();		
				if (targetUnit.Faction == UnitFaction.Faction2) 
				{
					if (targetUnit.ClassID == UnitClassID.GenestealerAcidMaw)
					{
						targetUM.Hit(attackEvent.Attacker, attackEvent.Weapon);
					}
					targetUM.StopEffects();
				}
				
			}
			else if (targetUnit.IsDead())
			{
				// Example: clips of 1.2 s and 0.8 s leave maxLength at 1.2, so the coroutine waits
				// 1.2 s.
				float length = targetUM.Animator.CrossFade(AnimationActions.DeathByHF, 0, 0.4f, 1.0f).length;
				if (length > maxLength)
				{
					maxLength = length;
				}
				targetUM.Animator.Animate = false;				
				targetUM.OnDeathAnimation();
				if (targetUnit.Faction == UnitFaction.Faction2) 
				{
					if (targetUnit.ClassID == UnitClassID.GenestealerAcidMaw)
					{
						targetUM.Hit(attackEvent.Attacker, attackEvent.Weapon);
					}
					targetUM.StopEffects();
				}				
			}
		}
		if (acidMaw)
		{
			GameManager.Instance.UpdateTileStateObjects();
		}
		yield return new WaitForSeconds(maxLength);
	}
}
