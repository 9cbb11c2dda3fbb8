/*
 * A weapon gain tied to one weapon, holding the buff type, the weapon id and a bonus rolled once
 * when it is built. Name, Desc and Icon look up the WeaponBuffBase by both type and weapon id on
 * every read, and return "N/A" when none matches.
 */
using EvteLio.SpaceHulk.MissionGains;

using UnityEngine;

namespace GarroTix.NetworkedCombatSystem.Model {

    [System.Serializable]
    public class WeaponBuff : IGain {
        public readonly WeaponBuffType BuffType;
        public readonly string WeaponId;
        public readonly int Bonus;

        public WeaponBuff(WeaponBuffBase weaponBuffBase)
        {
            BuffType = weaponBuffBase.BuffType;
            WeaponId = weaponBuffBase.WeaponId;
            // The +1 offsets Range's exclusive int upper bound, so MinBonus 2 and MaxBonus 4 give
            // 2, 3 or 4.
            Bonus = Random.Range(weaponBuffBase.MinBonus, weaponBuffBase.MaxBonus+1);
        }

        public string Name
        {
            get
            {
                var buff = GainBaseLoader.Instance.GetWeaponBuffBase( BuffType, WeaponId );
                if ( buff == null ) {
                    return "N/A";
                }
                // The name's format string takes WeaponId as {0}, while the description below
                // takes Bonus.
                return string.Format( Localizer.GetText( buff.NameKey ), WeaponId );
            }
        }
        public string Desc
        {
            get
            {
                var buff = GainBaseLoader.Instance.GetWeaponBuffBase( BuffType, WeaponId );
                if ( buff == null ) {
                    return "N/A";
                }
                return string.Format( Localizer.GetText( buff.DescKey ), Bonus );
            }
        }
        public string Icon
        {
            get
            {
                var buff = GainBaseLoader.Instance.GetWeaponBuffBase( BuffType, WeaponId );
                if ( buff == null ) {
                    return "N/A";
                }
                return buff.Icon;
            }
        }
    }


}
