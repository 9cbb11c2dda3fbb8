using System;

namespace GarroTix.NetworkedCombatSystem
{
    /// <summary>
    /// Groups of weapon kits, told by their ids (WeaponKitID names; a group's modifications share
    /// the base name, e.g. StormBolterMod1), and the hand a weapon is carried in.
    /// </summary>
    public static class WeaponKitHelper
    {
        private static bool Is(string weaponId, params WeaponKitID[] groups)
        {
            if (string.IsNullOrEmpty(weaponId))
            {
                return false;
            }
            foreach (WeaponKitID group in groups)
            {
                if (weaponId.StartsWith(group.ToString(), StringComparison.Ordinal))
                {
                    return true;
                }
            }
            return false;
        }

        public static bool IsAssaultCannon(string weaponId)
        {
            return Is(weaponId, WeaponKitID.AssaultCannon);
        }

        public static bool IsPlasmaCannon(string weaponId)
        {
            return Is(weaponId, WeaponKitID.PlasmaCannon);
        }

        /// <summary>
        /// Storm bolters, bolters, the bolter part of combi weapons and the sentry guns' heavy
        /// bolters.
        /// </summary>
        public static bool IsBolter(string weaponId)
        {
            return Is(weaponId, WeaponKitID.StormBolter, WeaponKitID.Bolter, WeaponKitID.CombiMeltaBolter,
                      WeaponKitID.CombiPlasmaBolter, WeaponKitID.CombiFlamerBolter, WeaponKitID.TarantulaHeavyBolter);
        }

        public static bool IsCycloneMissileLauncher(string weaponId)
        {
            return Is(weaponId, WeaponKitID.CycloneMissileLauncherFrag, WeaponKitID.CycloneMissileLauncherKrak,
                      WeaponKitID.CycloneMissileLauncherFragKrak, WeaponKitID.CycloneMissileLauncherKrakHalf);
        }

        public static bool HasCycloneFragMissile(string weaponId)
        {
            return Is(weaponId, WeaponKitID.CycloneMissileLauncherFrag, WeaponKitID.CycloneMissileLauncherFragKrak);
        }

        public static bool IsHeavyFlamer(string weaponId)
        {
            return Is(weaponId, WeaponKitID.HeavyFlamer);
        }

        /// <summary>
        /// Weapons that fire flame (their items are SHFlamerWeapons): heavy flamers and the flamer
        /// of a combi flamer.
        /// </summary>
        public static bool IsFlamingWeapon(string weaponId)
        {
            WeaponKit kit = WeaponKitsLoader.Instance.GetWeaponKit(weaponId);
            return kit != null && kit.ItemClass == typeof(SHFlamerWeapon).Name;
        }

        /// <summary>
        /// Weapons firing the melta template (the melta of a combi melta).
        /// </summary>
        public static bool IsMelta(string weaponId)
        {
            WeaponKit kit = WeaponKitsLoader.Instance.GetWeaponKit(weaponId);
            return kit != null && (FireTemplateId)kit.GetBaseValue(WeaponKitStatsBase.TemplateId) == FireTemplateId.Melta;
        }

        /// <summary>
        /// Plasma weapons are the volatile ones: plasma cannons and the plasma gun of a combi
        /// plasma.
        /// </summary>
        public static bool IsPlasma(string weaponId)
        {
            WeaponKit kit = WeaponKitsLoader.Instance.GetWeaponKit(weaponId);
            return kit != null && kit.Stats.GetBoolValue(WeaponKitStatsBase.Volatile);
        }

        public static bool IsTarantulaSentryGun(string weaponId)
        {
            return Is(weaponId, WeaponKitID.TarantulaSentryGun);
        }

        public static bool IsSword(string weaponId)
        {
            return Is(weaponId, WeaponKitID.PowerSword, WeaponKitID.ForceSword, WeaponKitID.FrostSword);
        }

        public static bool IsAxe(string weaponId)
        {
            return Is(weaponId, WeaponKitID.ForceAxe, WeaponKitID.FrostAxe);
        }

        public static bool IsHammer(string weaponId)
        {
            return Is(weaponId, WeaponKitID.ThunderHammer);
        }

        public static bool IsClaws(string weaponId)
        {
            return Is(weaponId, WeaponKitID.LightningClaws, WeaponKitID.WolfClaw);
        }

        public static bool IsFeederTendrils(string weaponId)
        {
            return weaponId == WeaponKitID.FeederTendrils.ToString();
        }

        /// <summary>
        /// Missile launchers go on the shoulders.
        /// </summary>
        public static bool IsShoulderWeapon(string weaponId)
        {
            return IsCycloneMissileLauncher(weaponId);
        }

        /// <summary>
        /// The right hand carries the main weapon: a ranged weapon, the claws, or the shield of a
        /// close combat Terminator (GeneratedUnit.SetWeaponKit pairs a hammer in the left hand with it).
        /// </summary>
        public static bool IsRightHandWeapon(string weaponId)
        {
            WeaponKit kit = WeaponKitsLoader.Instance.GetWeaponKit(weaponId);
            if (kit == null || IsShoulderWeapon(weaponId))
            {
                return false;
            }
            return kit.Type == WeaponKitsLoader.ShieldType || (kit.Type == WeaponKitsLoader.WeaponType &&
                   (kit.Stats.GetIntValue(WeaponKitStatsBase.Range) > 1 || Is(weaponId, WeaponKitID.LightningClaws, WeaponKitID.WolfClaws)));
        }

        /// <summary>
        /// The left hand carries the close combat weapon, the hammer too; claws go in either hand.
        /// </summary>
        public static bool IsLeftHandWeapon(string weaponId)
        {
            WeaponKit kit = WeaponKitsLoader.Instance.GetWeaponKit(weaponId);
            if (kit == null)
            {
                return false;
            }
            return kit.Type == WeaponKitsLoader.WeaponType && kit.Stats.GetIntValue(WeaponKitStatsBase.Range) == 1;
        }
    }
}
