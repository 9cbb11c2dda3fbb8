/*
 * An experience gain whose only state is the bonus rolled when it is built. The base it came from
 * is not kept, so Name, Desc and Icon read the single XP base from GainBaseLoader on each access
 * and fall back to "N/A" when it is missing.
 */
using EvteLio.SpaceHulk.MissionGains;

using UnityEngine;

namespace GarroTix.NetworkedCombatSystem.Model {

    [System.Serializable]
    public class XPBuff : IGain {
        public readonly int XPBonus;

        public XPBuff(XPBuffBase xpBuffBase)
        {
            // Range excludes its int upper bound, hence the +1: MinBonus 10 and MaxBonus 20 allow
            // any value from 10 to 20.
            XPBonus = Random.Range(xpBuffBase.MinBonus, xpBuffBase.MaxBonus+1);
        }

        public string Name
        {
            get
            {
                var buff = GainBaseLoader.Instance.GetXPBuffBase();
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
                var buff = GainBaseLoader.Instance.GetXPBuffBase();
                if ( buff == null ) {
                    return "N/A";
                }
                return string.Format( Localizer.GetText( buff.DescKey ), XPBonus );
            }
        }
        public string Icon
        {
            get
            {
                var buff = GainBaseLoader.Instance.GetXPBuffBase();
                if ( buff == null ) {
                    return "N/A";
                }
                return buff.Icon;
            }
        }
    }

}
