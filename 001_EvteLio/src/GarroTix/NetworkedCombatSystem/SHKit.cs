/*
 * Wraps a WeaponKit as a unit item, exposing its boolean base stats as flags and an icon that can
 * be overridden for each instance.
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;

namespace GarroTix.NetworkedCombatSystem
{
    [Serializable]
    public class SHKit : SHUnitItem, ISerializable
    {
        /// <summary>
        /// While empty, the kit's DefaultIcon is used; setting it to null or empty restores that
        /// fallback.
        /// </summary>
        private string icon = "";

        public SHKit(WeaponKit kit) 
            : base(kit)
        {
        }

        protected SHKit(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }


        public string GetObjectId()
        {
            // Returns the base item's Id.
            return Id;
        }

        public bool IsMissionItem()
        {
            // Each flag unboxes a base value with a (bool) cast, which throws if the stored value
            // is not a boolean.
            return (bool)GetWeaponKit().GetBaseValue(WeaponKitStatsBase.MissionItem);
        }

        public bool IsUnitObjectItem()
        {
            return (bool)GetWeaponKit().GetBaseValue(WeaponKitStatsBase.UnitObjectItem);
        }

        public bool CanActivate()
        {
            return (bool)GetWeaponKit().GetBaseValue(WeaponKitStatsBase.Activate);
        }

        public bool CanDrop()
        {
            return (bool)GetWeaponKit().GetBaseValue(WeaponKitStatsBase.CanDrop);
        }

        public string Icon
        {
            get
            {
                if (!string.IsNullOrEmpty(icon))
                {
                    return icon;
                }

                return GetWeaponKit().DefaultIcon;
            }
            set
            {
                icon = value;
            }
        }
    }
}
