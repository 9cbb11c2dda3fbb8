/*
 * Keyboard test harness that finds the active weapon effect components of six types once at start.
 * On key release it calls one effect method on every weapon of a type. WeaponTests looks up five
 * typed arrays itself and wraps the sixth type in WeaponTest, which does the same lookup in its
 * constructor. Both route their loops through the static ForEachWeapon, which tolerates a missing
 * array or action. Update checks each key separately, so several keys released in one frame each
 * fire their own batch in source order.
 */
using System;
using System.Collections.Generic;
using GarroTix.NetworkedCombatSystem;
using UnityEngine;

namespace EvteLio.Tests.Weapons
{
    /// <summary>
    /// Generic holder that takes a snapshot of all active objects of T when it is constructed and
    /// replays an action over them; objects created after construction are not in the snapshot.
    /// </summary>
    public class WeaponTest<T> where T : MonoBehaviour
    {
        private T[] weapons;

        public WeaponTest()
        {
            weapons = UnityEngine.Object.FindObjectsOfType<T>();
        }

        public void ForEach(Action<T> action)
        {
            // Delegates to the static helper, so this wrapper gets the same null handling as the
            // typed arrays.
            WeaponTests.ForEachWeapon(weapons, action);
        }
    }

    public class WeaponTests : MonoBehaviour
    {
        private SBWeaponFX[] sbWeapons;
        private ACWeaponFX[] acWeapons;
        private CPWeaponFX[] cpWeapons;
        private CMWeaponFX[] cmWeapons;
        private HFWeaponFX[] hfWeapons;
        private WeaponTest<FAWeaponFX> faWeapons;

        /// <summary>
        /// The lookups run only here, so weapons spawned or activated later are never driven by the
        /// keys, and FindObjectsOfType skips inactive objects.
        /// </summary>
        private void Start()
        {
            sbWeapons = UnityEngine.Object.FindObjectsOfType<SBWeaponFX>();
            acWeapons = UnityEngine.Object.FindObjectsOfType<ACWeaponFX>();
            cpWeapons = UnityEngine.Object.FindObjectsOfType<CPWeaponFX>();
            cmWeapons = UnityEngine.Object.FindObjectsOfType<CMWeaponFX>();
            hfWeapons = UnityEngine.Object.FindObjectsOfType<HFWeaponFX>();
            faWeapons = new WeaponTest<FAWeaponFX>();
        }

        private void Update()
        {
            if (Input.GetKeyUp("1"))
            {
                ForEachSB(weapon =>
                {
                    weapon.Activate(delayBefore: 1.0f, fxLength: 2.0f, extendedMode: false, jam: false);
                });
            }
            if (Input.GetKeyUp("2"))
            {
                ForEachSB(weapon =>
                {
                    weapon.ActivateOverwatch();
                });
            }
            if (Input.GetKeyUp("3"))
            {
                ForEachSB(weapon =>
                {
                    weapon.DeactivateOverwatch();
                });
            }

            if (Input.GetKeyUp("4"))
            {
                ForEachAC(weapon =>
                {
                    weapon.Activate(targetDodge: 1.5f, shotDuration: 2.0f);
                });
            }
            if (Input.GetKeyUp("5"))
            {
                ForEachAC(weapon =>
                {
                    weapon.ActivateOverwatch();
                });
            }
            if (Input.GetKeyUp("6"))
            {
                ForEachAC(weapon =>
                {
                    weapon.DeactivateOverwatch();
                });
            }
            if (Input.GetKeyUp("7"))
            {
                ForEachAC(weapon =>
                {
                    weapon.Explode();
                });
            }
            if (Input.GetKeyUp("8"))
            {
                ForEachAC(weapon =>
                {
                    // The coroutine is started on this component, not on the weapon, so it stops
                    // if this test object is disabled or destroyed.
                    StartCoroutine(weapon.StartSpinning(isFiring: true));
                });
            }
            if (Input.GetKeyUp("9"))
            {
                ForEachAC(weapon =>
                {
                    StartCoroutine(weapon.StartSpinning(isFiring: false));
                });
            }
            // One key stops spinning for both firing states, running the whole firing pass over
            // every weapon before the non-firing pass.
            if (Input.GetKeyUp("a"))
            {
                ForEachAC(weapon =>
                {
                    weapon.StopSpinning(isFiring: true);
                });
                ForEachAC(weapon =>
                {
                    weapon.StopSpinning(isFiring: false);
                });
            }
            if (Input.GetKeyUp("b"))
            {
                ForEachAC(weapon =>
                {
                    weapon.UpdateSpinningState(isFiring: true);
                });
            }
            if (Input.GetKeyUp("c"))
            {
                ForEachAC(weapon =>
                {
                    weapon.UpdateSpinningState(isFiring: false);
                });
            }
            if (Input.GetKeyUp("d"))
            {
                ForEachAC(weapon =>
                {
                    // Calls the method by name through Invoke with zero delay; the compiler does
                    // not check the name, so renaming the method on the weapon breaks this key
                    // only at run time.
                    weapon.Invoke("OverheatOn", 0.0f);
                });
            }
            if (Input.GetKeyUp("e"))
            {
                ForEachAC(weapon =>
                {
                    weapon.Invoke("OverheatOff", 0.0f);
                });
            }
            if (Input.GetKeyUp("f"))
            {
                ForEachCP(weapon =>
                {
                    // Passes no volatile targets, with a 1.4 second delay before a 2 second
                    // effect.
                    weapon.Activate(delayBefore: 1.4f, fxLength: 2.0f, volatileTargets: null);
                });
            }
            // CM
            if (Input.GetKeyUp("g"))
            {
                ForEachCM(weapon =>
                {
                    weapon.Activate(null, delayBefore: 1.4f, fxLength: 2.0f);
                });
            }
            if (Input.GetKeyUp("h"))
            {
                ForEachHF(weapon =>
                {
                    // Passes an empty tile list rather than null, together with a medium flame
                    // distance.
                    weapon.Activate(HFWeaponFX.FlameDistance.MEDIUM, new List<SHTileModel>());
                });
            }
            if (Input.GetKeyUp("i"))
            {
                faWeapons.ForEach(weapon =>
                {
                   weapon.ActivateField();
                });
            }
            if (Input.GetKeyUp("j"))
            {
                faWeapons.ForEach(weapon =>
                {
                    weapon.DeactivateField();
                });
            }
            if (Input.GetKeyUp("k"))
            {
                faWeapons.ForEach(weapon =>
                {
                    weapon.PlayPsiAttack(1.0f);
                });
            }
        }

        private void ForEachAC(Action<ACWeaponFX> action)
        {
            ForEachWeapon(acWeapons, action);
        }
        private void ForEachSB(Action<SBWeaponFX> action)
        {
            ForEachWeapon(sbWeapons, action);
        }
        private void ForEachCP(Action<CPWeaponFX> action)
        {
            ForEachWeapon(cpWeapons, action);
        }
        private void ForEachCM(Action<CMWeaponFX> action)
        {
            ForEachWeapon(cmWeapons, action);
        }
        private void ForEachHF(Action<HFWeaponFX> action)
        {
            ForEachWeapon(hfWeapons, action);
        }

        /// <summary>
        /// Shared by both classes: a null array is a no-op, and a null action skips every element
        /// while the loop still walks the array.
        /// </summary>
        public static void ForEachWeapon<T>(T[] weapons, Action<T> action)
        {
            if (weapons == null)
            {
                return;
            }

            for (int i = 0; i < weapons.Length; ++i)
            {
                if (action != null)
                {
                    action(weapons[i]);
                }
            }
        }

    }
}
