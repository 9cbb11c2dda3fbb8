/*
 * Builds and plays the animation sequences for close-combat and special attacks from a resolved
 * AttackEvent. Clip names are built from an action type, a weapon type and the facing of the two
 * units relative to each other. They are checked against the unit's legacy Animation component,
 * with fallbacks and numbered variants, so attacker and defender can play a matching pair. The
 * public coroutines cross-fade clips on one or both units and time everything with WaitForSeconds
 * on clip lengths. At set points they trigger deaths, audio, camera shots and popups, and at the
 * end they return the units to idle. Smaller helpers add end-of-clip AnimationEvents and map
 * weapons to death actions.
 */
using EvteLio.SpaceHulk.Audio;
using EvteLio.Helpers;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using EvteLio.SpaceHulk.CameraSystem;
using GarroTix.NetworkedCombatSystem.Model;
using GarroTix.NetworkedCombatSystem;

namespace EvteLio.Helpers
{
	public static class AnimationHelper
	{
		/// <summary>
		/// Default method name that AddEndEvent(clip) puts in the event, with AnimationEnd as its
		/// string argument.
		/// </summary>
		public const string OnAnimationEvent = "OnAnimationEvent";
		public const string AnimationEnd = "AnimationEnd";

        /// <summary>
        /// Picks the attack and defend clip names for an AttackEvent through GetAnimation, so both
        /// use the same relative direction, weapon type and variant.
        /// </summary>
        private static void GetAnimations(AttackEvent attackEvent, UnitManager attackerUnit, UnitManager defenderUnit, out string attackAnimation, out string defendAnimation)
        {
			attackAnimation = defendAnimation = string.Empty;

			var defDir = defenderUnit.Unit.Direction;
			// A defender that defended and turned is measured from its StartDirection, so the
			// angle is the one from before the turn.
			if (attackEvent.MainTarget.Defended && attackEvent.MainTarget.TurnType != TurnType.None)
				defDir = attackEvent.MainTarget.StartDirection;

            var dir = GetAnimationDirection(attackerUnit.Unit.Direction, defDir);
			
			string weaponType = string.Empty;
			// The weapon type always comes from whichever of the two units is Faction1, so both
			// clips name the same weapon.
			if(attackerUnit.Unit.Faction == UnitFaction.Faction1)
				weaponType = attackerUnit.Unit.GetCloseWeapon().GetShortName();
			else
				weaponType = defenderUnit.Unit.GetCloseWeapon().GetShortName();
			
            int variantIndex;
            // Passing -1 lets the attacker pick a random variant; that index is then forced on the
            // defender so both play the same numbered pair.
            attackAnimation = GetAnimation(attackerUnit, true, weaponType , dir.ToString(), -1, out variantIndex);
            int rv;
            defendAnimation = GetAnimation(defenderUnit, false, weaponType, dir.ToString(), variantIndex, out rv);
        }


		/// <summary>
		/// Clip names follow "Melee-{type}-{weapon}-{dir}". A name counts as present if either the
		/// bare clip or its "-01" variant exists. Fallbacks run in order: the given weapon and
		/// direction, then "GE" at the direction, then the weapon at FRONT, then "GE" at FRONT,
		/// then "PS" at the direction. For example, if "Melee-ATT-X-LEFT" and its "-01" are both
		/// missing, "Melee-ATT-GE-LEFT" is tried next. If nothing is found it returns an empty
		/// string. randomVariation stays -1 whenever the bare clip is returned.
		/// </summary>
		static string GetAnimationMelee(UnitManager unit, string animationType, string weaponType, string dir, int variation, out int randomVariation)
		{
            Animation anim = unit.Animator.animation;
            var type = animationType;
            string name;
            randomVariation = -1;
            name = string.Format("Melee-{0}-{1}-{2}", type, weaponType, dir);
            // Keeps the first requested name, so errors report what was asked for and not the last
            // fallback tried.
            var nameToLog = name;
            if(anim[name] == null && anim[name + "-01"] == null)
                name = string.Format("Melee-{0}-{1}-{2}", type, "GE", dir);
            if (anim[name] == null && anim[name + "-01"] == null)
                name = string.Format("Melee-{0}-{1}-{2}", type, weaponType, AnimationDirection.FRONT.ToString());
            if (anim[name] == null && anim[name + "-01"] == null)
                name = string.Format("Melee-{0}-{1}-{2}", type, "GE", AnimationDirection.FRONT.ToString());
            if (anim[name] == null && anim[name + "-01"] == null)
                name = string.Format("Melee-{0}-{1}-{2}", type, "PS", dir);
            if(anim[name] == null && anim[name + "-01"] == null)
            {
                Debug.LogError("No animation or its variations found: " + nameToLog + " for unit: " + unit.Unit.Dump());
                return string.Empty;
            }

            // Without a "-01" clip the name has no variants, so the bare name is used. If only
            // variants exist, the code goes on to choose one.
            if (anim[name + "-01"] == null)
                return name;

            // A positive variation passed in is kept as is; zero or negative asks
            // GetRandomVariation to pick one.
            randomVariation = GetRandomVariation(anim, name, variation);
			if (randomVariation <= 0)
			{
				Debug.LogError("Random variation is wrong for animation: " + randomVariation + "; " + nameToLog + " for unit: " + unit.Unit.Dump());
				return string.Empty;
			}
			// "D2" pads to two digits, so variant 3 of name becomes name + "-03".
			var variationName = name + "-" + randomVariation.ToString("D2");
			// A variant forced by the other unit may be one this unit lacks. In that case the base
			// name is returned, while randomVariation still holds the requested index.
			if (anim[variationName] == null)
			{
				Debug.LogError("No animation variation found: " + variationName + " for unit: " + unit.Unit.Dump() + "; Rolling back to base animation: " + name);
				return name;
			}

			return variationName;
		}

		/// <summary>
		/// Maps the attack flag to the "ATT" or "DEF" action type used in melee clip names.
		/// </summary>
		private static string GetAnimation(UnitManager unit, bool attack, string weapon, string dir, int variation, out int randomVariation)
		{
            var result = GetAnimationMelee(unit, attack ? "ATT" : "DEF", weapon, dir, variation, out randomVariation);
			return result;
		}

		/// <summary>
		/// Counts variants upward from "-01" and stops at the first missing index. So with "-01",
		/// "-02" and "-04" present, only 1 and 2 are candidates. It returns -1 when there are none;
		/// otherwise Combat.Random picks one.
		/// </summary>
		private static int GetRandomVariation(Animation animation, string baseAnimation, int variation)
        {
            if (variation > 0)
                return variation;

            int index = 1;
            List<int> variations = new List<int>();
            while(true)
            {
                string name = baseAnimation + "-" + index.ToString("D2");
                if(animation[name] == null) //no animation variation found - no more variations
                {
                    break;
                }
                variations.Add(index);
                index++;
            }

            if (variations.Count == 0)
                return -1;

            return Combat.Random.RandomFromList(variations);
        }

        /// <summary>
        /// Gives the side of the defender that the attacker strikes, from both facings. The same
        /// facing means the attacker stands behind, so BACK; opposite facings mean face to face, so
        /// FRONT. For perpendicular facings, for example attacker North and defender East, the
        /// result is RIGHT. Any pair not matched logs an error and returns NONE.
        /// </summary>
        private static AnimationDirection GetAnimationDirection(UnitDirections unitDir, UnitDirections targetDir)
        {
            if (unitDir == targetDir)
                return AnimationDirection.BACK;
            else if (unitDir == TileModel.GetOppositeDirection(targetDir))
                return AnimationDirection.FRONT;
            else if (unitDir == UnitDirections.North)
            {
                if (targetDir == UnitDirections.East)
                    return AnimationDirection.RIGHT;
                else if (targetDir == UnitDirections.West)
                    return AnimationDirection.LEFT;
            }
            else if (unitDir == UnitDirections.South)
            {
                if (targetDir == UnitDirections.East)
                    return AnimationDirection.LEFT;
                else if (targetDir == UnitDirections.West)
                    return AnimationDirection.RIGHT;
            }
            else if (unitDir == UnitDirections.East)
            {
                if (targetDir == UnitDirections.North)
                    return AnimationDirection.LEFT;
                else if (targetDir == UnitDirections.South)
                    return AnimationDirection.RIGHT;
            }
            else if (unitDir == UnitDirections.West)
            {
                if (targetDir == UnitDirections.North)
                    return AnimationDirection.RIGHT;
                else if (targetDir == UnitDirections.South)
                    return AnimationDirection.LEFT;
            }

            Debug.LogError("GetAnimationDirection: invalid arguments: " + unitDir + " " + targetDir);
            return AnimationDirection.NONE;
        }

        /// <summary>
        /// Plays the impact effect of a close weapon by matching its Id, including the Mod1/Mod2
        /// ids, to the FX component type that weapon carries.
        /// </summary>
        private static void PlayWeaponImpact(UnitManager um, SHWeapon weapon, int variant)
        {
            if (weapon.Id == WeaponKitID.ThunderHammer.ToString() || weapon.Id == WeaponKitID.ThunderHammerMod1.ToString() || weapon.Id == WeaponKitID.ThunderHammerMod2.ToString())
            {
                var tWeaponFx = um.WeaponManager.GetWeaponFX<THWeaponFX>(weapon);
                if (tWeaponFx == null)
                {
                    Debug.LogError("ThunderHammer does not have the effect THWeaponFX component!");
                    return;
                }
                tWeaponFx.PlayImpact(variant);
            }
            else if (weapon.Id == WeaponKitID.ForceAxe.ToString() || weapon.Id == WeaponKitID.ForceAxeMod1.ToString() || weapon.Id == WeaponKitID.ForceAxeMod2.ToString() ||
                    weapon.Id == WeaponKitID.ForceSword.ToString() || weapon.Id == WeaponKitID.ForceSwordMod1.ToString() || weapon.Id == WeaponKitID.ForceSwordMod2.ToString())
            {
				var fWeaponFx = um.WeaponManager.GetWeaponFX<FAWeaponFX>(weapon);
				if (fWeaponFx == null)
				{
					Debug.LogError("ForceAxe/ForceSword is not spawned as a weapon and does not have the effect FAWeaponFX component!");
					return;
				}
				fWeaponFx.PlayImpact(variant);
			}
            else if (weapon.Id == WeaponKitID.LightningClaws.ToString() || weapon.Id == WeaponKitID.LightningClawsMod1.ToString() || weapon.Id == WeaponKitID.LightningClawsMod2.ToString() ||
                     weapon.Id == WeaponKitID.WolfClaws.ToString() || weapon.Id == WeaponKitID.WolfClawsMod1.ToString() || weapon.Id == WeaponKitID.WolfClawsMod2.ToString())
            {
                // The claws branch passes the second LCWeaponFX entry to the first, so the list
                // needs at least two entries.
                var list = um.WeaponManager.GetAllWeaponFX<LCWeaponFX>(weapon);

                list[0].PlayImpact(variant, list[1]);
            }
            else if (weapon.Id == WeaponKitID.WolfClaw.ToString())
            {
                WolfClaw1WeaponFX wolfClaw = um.WeaponManager.GetWeaponFX<WolfClaw1WeaponFX>(weapon);
                wolfClaw.PlayImpact();
            }
            else if (weapon.Id == WeaponKitID.GSClaws.ToString() || weapon.Id == WeaponKitID.BLClaws.ToString())
            {
                GSClawsFX fx = um.WeaponManager.GetWeaponFX<GSClawsFX>(weapon);
                if (fx != null)
                    fx.PlayImpact(um);
                else
                    Debug.LogError("GSClaws FX is not found for unit: " + um.Unit.Dump());
            }       
        }
        /// <summary>
        /// Moves the transform in a straight line at a constant speed; direction is the
        /// displacement per second. The position is set from elapsed time before the time is
        /// advanced, so the first frame stays at the start. With a duration of 0 the loop never
        /// runs.
        /// </summary>
        private static IEnumerator MoveHookedUnit(Transform transform, Vector3 endPosistion, float duration)
        {
			Vector3 startPosition = transform.position;
			Vector3 direction = (endPosistion - startPosition) / duration;
			float time = 0;
			while (time < duration)
			{
				transform.position = startPosition + direction * time;
				yield return null;
				time += Time.deltaTime;
			}
			yield break;
        }
        /// <summary>
        /// Maps the attack direction to a pair of tendril clips, one for the attacker and one for
        /// the defender. A direction not listed leaves both names empty.
        /// </summary>
        private static void GetFeederTendrilsAnimations(AttackEvent.AttackEventDirection targetDirection, out string attackerAnimationName, out string defenderAnimationName)
        {
			attackerAnimationName = string.Empty;
			defenderAnimationName = string.Empty;

			switch (targetDirection)
			{
				case AttackEvent.AttackEventDirection.Front:
					attackerAnimationName = "TendrilAttackFront";
					defenderAnimationName = "TendrilAttackedFront";
					break;
				case AttackEvent.AttackEventDirection.Back:
					attackerAnimationName = "TendrilAttackBack";
					defenderAnimationName = "TendrilAttackedBack";
					break;
				case AttackEvent.AttackEventDirection.Right:
					attackerAnimationName = "TendrilAttackRight";
					defenderAnimationName = "TendrilAttackedRight";
					break;
				case AttackEvent.AttackEventDirection.Left:
					attackerAnimationName = "TendrilAttackLeft";
					defenderAnimationName = "TendrilAttackedLeft";
					break;
			}
		}

		/// <summary>
		/// Chooses the hooked unit's response clip from the relative facing. GetUnitTurnedDirection
		/// only returns the four cases handled here, so the name is never empty.
		/// </summary>
		private static string GetTargetFleshHookAnimation(UnitDirections unitDir, UnitDirections targetDir)
        {
			AttackEvent.AttackEventDirection turnedDirection = GetUnitTurnedDirection(unitDir, targetDir);
			string animationName = string.Empty;

			switch (turnedDirection)
			{
				case AttackEvent.AttackEventDirection.Front:
					animationName = "FHResFront";
					break;
				case AttackEvent.AttackEventDirection.Back:
					animationName = "FHResBack";
					break;
				case AttackEvent.AttackEventDirection.Right:
					animationName = "FHResRight";
					break;
				case AttackEvent.AttackEventDirection.Left:
					animationName = "FHResLeft";
					break;
			}

			return animationName;
        }

		/// <summary>
		/// Adds an event at the clip's full length, so it fires when the clip ends. Unity then
		/// calls functionName with eventName on the animated object's scripts. Each call adds
		/// another event, so calling twice on one clip fires it twice.
		/// </summary>
		public static AnimationEvent AddEndEvent(AnimationClip anim)
		{
			return AddEndEvent(anim, AnimationEnd, OnAnimationEvent);
		}
		public static AnimationEvent AddEndEvent(AnimationClip anim, string eventName, string functionName)
		{
			AnimationEvent end = new AnimationEvent();

			end.functionName = functionName;
			end.stringParameter = eventName;
			end.time = anim.length;

			anim.AddEvent(end);
			return end;
		}
		/// <summary>
		/// Same as the overload above, but the event fires at the given time instead of at the clip
		/// end.
		/// </summary>
		public static AnimationEvent AddEndEvent(AnimationClip anim, string eventName, string functionName, float time)
		{
			AnimationEvent end = new AnimationEvent();

			end.functionName = functionName;
			end.stringParameter = eventName;
			end.time = time;

			anim.AddEvent(end);
			return end;
		}
		/// <summary>
		/// Plays an attack where only the attacker animates against a door, an object unit or a
		/// unit. ChainFist uses CloseAttackSpecial and every other weapon uses CloseAttack. A
		/// Faction2 attacker that is not Visible is made Visible first.
		/// </summary>
		public static IEnumerator MeleeObjectFight(AttackEvent attackEvent, float beforeDoorDestroyTimeScale = 0.6f)
		{

			UnitManager um = UnitManager.GetInstance(attackEvent.Attacker);
			um.CloseWeaponField(true);

			if (um.Unit.Faction == UnitFaction.Faction2 && um.Unit.Visibility != UnitVisibility.Visible)
				um.SetGenestealerVisibility(UnitVisibility.Visible, false);

			float length = 0f;
			if (attackEvent.Weapon.Id == WeaponKitID.ChainFist.ToString())
			{
				length = um.Animator.CrossFadeWeapon(AnimationActions.CloseAttackSpecial, 0, 0.4f, 1f, attackEvent.Weapon).length;
			}
			else
			{
				length = um.Animator.CrossFadeWeapon(AnimationActions.CloseAttack, 0, 0.4f, 1f, attackEvent.Weapon).length;
			}

			if (attackEvent.MainTarget.IsDoor())
			{
				if (attackEvent.MainTarget.Killed)
				{
					// The door breaks partway through the swing: with the default 0.6 and a 2 s
					// clip, PlayDestroy runs at 1.2 s and 0.8 s more follow. The total wait always
					// equals the clip length.
					yield return new WaitForSeconds(length * beforeDoorDestroyTimeScale);
					DoorComp doorView = SceneManager.Instance.IDManager.GetObject(attackEvent.MainTarget.Door.ClientID) as DoorComp;
					if (doorView != null)
					{
						doorView.PlayDestroy();
					}
					yield return new WaitForSeconds(length * (1f - beforeDoorDestroyTimeScale));
					if (um.Unit.Faction == UnitFaction.Faction1)
						VoiceOverAudioManager.Instance.PlayRandomVoiceOver(VoiceOverAudioManager.VoiceOverType.DoorDestroyed);
				}
				else
				{
					// A surviving door gets an impact sound attached to it when its view is found;
					// otherwise the sound plays at Vector2.zero.
					DoorComp doorView = SceneManager.Instance.IDManager.GetObject(attackEvent.MainTarget.Door.ClientID) as DoorComp;
					AudioProperties settings = new AudioProperties();
					if (doorView != null)
					{
						settings.AttachAudioToObject = doorView.gameObject;
					}
					AudioHandler.Instance.PlayAudio(EffectsManager.Instance.impactDoorSfx, Vector2.zero, false, settings);
					yield return new WaitForSeconds(length);
				}
			}
			else if (attackEvent.MainTarget.IsObjectUnit())
			{
				// The object unit receives Hit only after the full attack clip.
				yield return new WaitForSeconds(length);
				var targetUnitManager = UnitManager.GetInstance(attackEvent.MainTarget.Unit);
				targetUnitManager.Hit(attackEvent.Attacker, attackEvent.Weapon);
			}
			else if (attackEvent.MainTarget.IsUnit())
			{
				yield return new WaitForSeconds(length);
				// Blips get no death animation. For other killed units, the weapon picks the death
				// action through GetGSDeath, and the coroutine waits for that clip.
				if (attackEvent.MainTarget.Unit.ClassID != UnitClassID.Blip)
				{
					if (attackEvent.MainTarget.Killed)
					{
						var death = GetGSDeath(attackEvent.Weapon);
						UnitManager defenderUnit = UnitManager.GetInstance(attackEvent.MainTarget.Unit);
						float deathLength = defenderUnit.Animator.CrossFade(death, 0, 0.4f, 1f).length;
						defenderUnit.OnDeathAnimation();
						yield return new WaitForSeconds(deathLength);
					}
				}
			}
		}

        /// <summary>
        /// Picks one outcome, checked in order Killed, Wounded, Defended; an event with none of
        /// these plays nothing. Yielding StartCoroutine waits until the nested sequence finishes.
        /// </summary>
        public static IEnumerator MeleeFightFull(AttackEvent attackEvent)
        {
			var attackerUnit = attackEvent.Attacker.View;
			var defenderUnit = attackEvent.MainTarget.Unit.View;

			if (attackEvent.MainTarget.Killed)
			{
				yield return EventManager.Instance.StartCoroutine(MeleeDeath(attackEvent.Weapon, attackerUnit, defenderUnit));
			}
			else if (attackEvent.MainTarget.Wounded)
			{
				yield return EventManager.Instance.StartCoroutine(MeleeAttack(attackEvent.Weapon, attackerUnit, defenderUnit));
			}
			else if (attackEvent.MainTarget.Defended)
			{
				// On a defence the roles swap: the defender counterattacks with its own close
				// weapon.
				var weapon = defenderUnit.Unit.GetCloseWeapon();
				yield return EventManager.Instance.StartCoroutine(MeleeCounterAttack(weapon, defenderUnit, attackerUnit));
			}
		}

        private static IEnumerator MeleeDeath(SHWeapon weapon, UnitManager attackerUnit, UnitManager defenderUnit)
        {	
            // A kill uses the attacker's weapon type for both clips (useAttackerWeaponType is
            // true).
            return PlayMeleeAnimations(weapon, attackerUnit, defenderUnit, "KILL", "DEATH", true);
        }

        private static IEnumerator MeleeAttack(SHWeapon weapon, UnitManager counterAttackerUnit, UnitManager originalAttackerUnit)
        {
			// A wound plays HIT on both units, each with its own weapon type.
			return PlayMeleeAnimations(weapon, counterAttackerUnit, originalAttackerUnit, "HIT", "HIT", false);
        }

		private static IEnumerator MeleeCounterAttack(SHWeapon weapon, UnitManager counterAttackerUnit, UnitManager originalAttackerUnit)
        {
			var defWin = "DEFWIN";
			var attLose = "ATTLOSE";
            // The original attacker's Wounds pick the pair: above 0 gives DEFHIT/ATTLOSEHIT,
            // otherwise DEFWIN/ATTLOSE. ATTLOSE makes PlayMeleeAnimations start that unit's death.
            if (originalAttackerUnit.Unit.Wounds > 0)
            {
                defWin = "DEFHIT";
                attLose = "ATTLOSEHIT";
            }
			return PlayMeleeAnimations(weapon, counterAttackerUnit, originalAttackerUnit, defWin, attLose, false);
		}

		/// <summary>
		/// Cross-fades both clips, then runs the mid-fight effects at half the attacker clip. At
		/// the attacker clip's end the attacker returns to idle, then the coroutine waits on if the
		/// defender clip is longer. Example: attacker 2 s, defender 3 s gives the effects at 1 s,
		/// idle at 2 s and a return at 3 s.
		/// </summary>
		private static IEnumerator PlayMeleeAnimations(SHWeapon weapon, UnitManager attackerUnit, UnitManager defenderUnit, string attackerAnimationType,
			string defenderAnimationType, bool useAttackerWeaponType)
		{
			var attackDirection = GetAnimationDirection(attackerUnit.Unit.Direction, defenderUnit.Unit.Direction);

			string attackerWeaponType = GetWeaponType(attackerUnit);
			string defenderWeaponType = attackerWeaponType;
			if (!useAttackerWeaponType)
				defenderWeaponType = GetWeaponType(defenderUnit);

			// Against a Broodlord, the attacker type gets a "-BL" suffix and the defender uses
			// "BL". On DEATH the defender instead shares the attacker's suffixed type.
			if (defenderUnit.Unit.GetPlayerUnit().ClassID == UnitClassID.Broodlord)
			{
				attackerWeaponType += "-BL";
				defenderWeaponType = "BL";
				if (defenderAnimationType == "DEATH")
					defenderWeaponType = attackerWeaponType;
			}

			int variationIndex = 0;
			// The attacker passes 0, so its variant is random, and that index is forced on the
			// defender. If the attacker has no variants the index is -1, so the defender picks its
			// own.
			string attackerAnimationName = GetAnimationMelee(attackerUnit, attackerAnimationType, attackerWeaponType, attackDirection.ToString(), 0, out variationIndex);
			string defenderAnimationName = GetAnimationMelee(defenderUnit, defenderAnimationType, defenderWeaponType, attackDirection.ToString(), variationIndex, out variationIndex);


			var attackerAnim = attackerUnit.Animator.animation[attackerAnimationName];
			var defenderAnim = defenderUnit.Animator.animation[defenderAnimationName];

			attackerUnit.Animator.animation.CrossFade(attackerAnimationName, 0.4f);

			var attackerLength = attackerAnim.length;
			float defenderLength = 0f;
			// The defender animates only when Animate is set. Otherwise defenderLength stays 0 and
			// the attacker clip alone sets the timing.
			if (defenderUnit.Animator.Animate)
			{
				// Stopping all defender clips first means the cross-fade does not blend from
				// whatever the defender was playing.
				defenderUnit.Animator.animation.Stop();
				defenderUnit.Animator.animation.CrossFade(defenderAnimationName, 0.4f);
				// DEATH and ATTLOSE are the outcomes where the defender dies, so its death
				// handling starts with the clip.
				if (defenderAnimationType == "DEATH" || defenderAnimationType == "ATTLOSE")
					defenderUnit.OnDeathAnimation();

				defenderLength = defenderAnim.length;
			}
			yield return new WaitForSeconds(attackerLength / 2f);
			// Runs for every outcome at the midpoint; the voice line depends only on the
			// defender's faction.
			PlayDeathVoiceOver(defenderUnit);

            if (defenderUnit.Unit.Faction == UnitFaction.Faction2)
                POVCamera.Instance.ShowMeleeKill();
            else
                POVCamera.Instance.ShowTerminatorMeleeDeath();


			// The hit popup shows only while the defender still has wounds left.
			if (defenderUnit.Unit.Wounds > 0)
            {
                WeaponSubHelper.ShowHitPopup(defenderUnit.Unit);
            }


			yield return new WaitForSeconds(attackerLength / 2f);

			attackerUnit.Animator.AnimateIdle();
			attackerUnit.Animator.SkipDefaultIdle();

			// Extends the coroutine so a longer defender clip finishes before control returns.
			if (defenderLength > attackerLength)
			{
				float dif = defenderLength - attackerLength;
				yield return new WaitForSeconds(dif);
			}
		}

		private static void PlayDeathVoiceOver(UnitManager defeatedUnit)
		{
			// Faction2 units get the killed line; every other faction gets the death line.
			if (defeatedUnit.Unit.Faction == UnitFaction.Faction2)
				VoiceOverAudioManager.Instance.PlayRandomVoiceOver(VoiceOverAudioManager.VoiceOverType.GenestealerKilled);
			else
				VoiceOverAudioManager.Instance.PlayRandomVoiceOver(VoiceOverAudioManager.VoiceOverType.TerminatorDeath);
		}
        
		/// <summary>
		/// Faction1 units use the weapon group and others use the short name; the result becomes
		/// the weapon part of melee clip names.
		/// </summary>
		private static string GetWeaponType(UnitManager attackerUnit)
        {
			if (attackerUnit.Unit.Faction == UnitFaction.Faction1)
				return attackerUnit.Unit.GetCloseWeapon().GetWeaponGroup();
			else
				return attackerUnit.Unit.GetCloseWeapon().GetShortName();
		}

		/// <summary>
		/// Maps a weapon Id, including its Mod1/Mod2 ids, to a weapon-specific death action. Any
		/// other weapon falls back to Death.
		/// </summary>
		public static AnimationActions GetGSDeath(SHWeapon weapon)
		{
            if(weapon.Id == WeaponKitID.PowerSword.ToString() || weapon.Id == WeaponKitID.PowerSwordMod1.ToString() || weapon.Id == WeaponKitID.PowerSwordMod2.ToString()
                || weapon.Id == WeaponKitID.FrostSword.ToString() || weapon.Id == WeaponKitID.FrostSwordMod1.ToString() || weapon.Id == WeaponKitID.FrostSwordMod2.ToString())
                return AnimationActions.DeathByPS;
            if (weapon.Id == WeaponKitID.StormBolter.ToString() || weapon.Id == WeaponKitID.StormBolterMod1.ToString() || weapon.Id == WeaponKitID.StormBolterMod2.ToString())
                return AnimationActions.DeathBySB;
            if (weapon.Id == WeaponKitID.PowerFist.ToString() || weapon.Id == WeaponKitID.WolfClaw.ToString() || weapon.Id == WeaponKitID.ChainFist.ToString() || weapon.Id == WeaponKitID.Narthecium.ToString())
                return AnimationActions.DeathByPF;
            if (weapon.Id == WeaponKitID.LightningClaws.ToString() || weapon.Id == WeaponKitID.LightningClawsMod1.ToString() || weapon.Id == WeaponKitID.LightningClawsMod2.ToString()
                || weapon.Id == WeaponKitID.WolfClaws.ToString() || weapon.Id == WeaponKitID.WolfClawsMod1.ToString() || weapon.Id == WeaponKitID.WolfClawsMod2.ToString())
                return AnimationActions.DeathByLC;
            if(weapon.Id == WeaponKitID.HeavyFlamer.ToString() || weapon.Id == WeaponKitID.HeavyFlamerMod1.ToString() || weapon.Id == WeaponKitID.HeavyFlamerMod2.ToString())
                return AnimationActions.DeathByHF;

            return AnimationActions.Death;
		}

		/// <summary>
		/// Both clips start together, and both units go idle after the shorter clip. The defender's
		/// AnimateIdle gets 0f, unlike the attacker's call.
		/// </summary>
		public static IEnumerator FeederTendrilsAttack(AttackEvent attackEvent)
		{
			var attackerUnit = attackEvent.Attacker.View;
			var defenderUnit = attackEvent.MainTarget.Unit.View;

			string attackerAnimationName;
			string defenderAnimationName;
			GetFeederTendrilsAnimations(attackEvent.AttackDirection, out attackerAnimationName, out defenderAnimationName);

			var attackerAnim = attackerUnit.Animator.animation[attackerAnimationName];
			var defenderAnim = defenderUnit.Animator.animation[defenderAnimationName];

			attackerUnit.Animator.animation.CrossFade(attackerAnimationName, 0.4f);
			defenderUnit.Animator.animation.CrossFade(defenderAnimationName, 0.4f);

			float waitLength = Mathf.Min(attackerAnim.length, defenderAnim.length);

			yield return new WaitForSeconds(waitLength);

			attackerUnit.Animator.AnimateIdle();
			attackerUnit.Animator.SkipDefaultIdle();

			defenderUnit.Animator.AnimateIdle(0f);
			defenderUnit.Animator.SkipDefaultIdle();
		}

		public static IEnumerator FleshHookAttack(AttackEvent attackEvent)
		{
			var attackerUnit = attackEvent.Attacker.View;
			var defenderUnit = attackEvent.MainTarget.Unit.View;

			// A DefenderHookTile above 0 counts as a hit; 0 or below is a miss and plays
			// AttackMiss.
			bool defenderHit = attackEvent.DefenderHookTile > 0;

			AnimationActions attackerAction = defenderHit ? AnimationActions.Attack : AnimationActions.AttackMiss;
			float length = attackerUnit.Animator.CrossFadeWeapon(attackerAction, 0, 0.2f, 1f, attackEvent.Weapon).length;

			attackerUnit.WeaponManager.EnableFleshHook(attackEvent.HookDistance, defenderHit);

			// Only a hit gives the defender a response clip, chosen from both facings.
			if (defenderHit)
			{
				var defenderAnimationName = GetTargetFleshHookAnimation(attackEvent.Attacker.Direction, attackEvent.MainTarget.Unit.Direction);
				defenderUnit.Animator.animation.CrossFade(defenderAnimationName, 0.4f);
			}

			// On a hit the pull starts after 1 s; the second wait is length minus this, so the
			// total stays the attack clip length. Example: a 3 s clip gives 1 s plus 2 s on a hit,
			// or 0 s plus 3 s on a miss.
			int beforeLength = defenderHit ? 1 : 0;
			yield return new WaitForSeconds(beforeLength);

			if (defenderHit)
			{
				var hookTile = GameManager.Instance.Grid.GetTile(attackEvent.DefenderHookTile);
				// Started on EventManager and not awaited, so the 2 s move runs alongside the
				// remaining wait.
				EventManager.Instance.StartCoroutine(MoveHookedUnit(defenderUnit.transform, hookTile.GetObjectPosition(), 2f));
			}
			yield return new WaitForSeconds(length - beforeLength);

			// The hooks are disabled before both units return to idle.
			attackerUnit.WeaponManager.DisableDynamicFleshHooks();
			attackerUnit.Animator.AnimateIdle();
			attackerUnit.Animator.SkipDefaultIdle();

			defenderUnit.Animator.AnimateIdle();
			defenderUnit.Animator.SkipDefaultIdle();
		}

		/// <summary>
		/// Maps a pair of facings to the attacked side. The same facing gives Back, opposite
		/// facings give Front, and each perpendicular pair gives the same side as
		/// GetAnimationDirection, for example North with East gives Right. Any pair not matched
		/// falls back to Front.
		/// </summary>
		public static AttackEvent.AttackEventDirection GetUnitTurnedDirection(UnitDirections unitDir, UnitDirections targetDir)
		{

			if (unitDir == targetDir)
				return AttackEvent.AttackEventDirection.Back;

			if (unitDir == UnitDirections.North && targetDir == UnitDirections.South ||
				unitDir == UnitDirections.East && targetDir == UnitDirections.West ||
				unitDir == UnitDirections.South && targetDir == UnitDirections.North ||
				unitDir == UnitDirections.West && targetDir == UnitDirections.East)
				return AttackEvent.AttackEventDirection.Front;
			if (unitDir == UnitDirections.North && targetDir == UnitDirections.East ||
				unitDir == UnitDirections.South && targetDir == UnitDirections.West ||
				unitDir == UnitDirections.East && targetDir == UnitDirections.South ||
				unitDir == UnitDirections.West && targetDir == UnitDirections.North)
				return AttackEvent.AttackEventDirection.Right;
			if (unitDir == UnitDirections.North && targetDir == UnitDirections.West ||
				unitDir == UnitDirections.South && targetDir == UnitDirections.East ||
				unitDir == UnitDirections.East && targetDir == UnitDirections.North ||
				unitDir == UnitDirections.West && targetDir == UnitDirections.South)
				return AttackEvent.AttackEventDirection.Left;

			return AttackEvent.AttackEventDirection.Front;
		}
    }
}
