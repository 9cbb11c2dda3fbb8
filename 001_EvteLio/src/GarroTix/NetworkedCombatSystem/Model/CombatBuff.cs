/*
 * A combat gain of one buff type, with a bonus rolled once when it is built. Name, Desc and Icon
 * fetch the matching CombatBuffBase from GainBaseLoader on every read, so they follow the loader's
 * current data and give "N/A" when it has no entry for BuffType.
 */
using EvteLio.SpaceHulk.MissionGains;

using UnityEngine;

namespace GarroTix.NetworkedCombatSystem.Model {

    [System.Serializable]
    public class CombatBuff : IGain {
        public readonly CombatBuffType BuffType;
        public readonly int Bonus;

        public CombatBuff(CombatBuffBase combatBuffBase)
        {
            BuffType = combatBuffBase.BuffType;
            // UnityEngine.Random.Range on ints excludes its upper bound, so the +1 lets MaxBonus
            // come up: MinBonus 3 and MaxBonus 5 give 3, 4 or 5.
            Bonus = Random.Range(combatBuffBase.MinBonus, combatBuffBase.MaxBonus+1);
        }

        public string Name
        {
            get
            {
                var buff = GainBaseLoader.Instance.GetCombatBuffBase( BuffType );
                if ( buff == null ) {
                    return "N/A";
                }
                return Localizer.GetText( buff.NameKey );
            }
        }
        public string Desc
        {
            get
            {
                var buff = GainBaseLoader.Instance.GetCombatBuffBase( BuffType );
                if ( buff == null ) {
                    return "N/A";
                }
                // The localized description is a format string that takes Bonus as {0}.
                return string.Format( Localizer.GetText( buff.DescKey ), Bonus );
            }
        }
        public string Icon
        {
            get
            {
                var buff = GainBaseLoader.Instance.GetCombatBuffBase( BuffType );
                if ( buff == null ) {
                    return "N/A";
                }
                return buff.Icon;
            }
        }
    }

}
