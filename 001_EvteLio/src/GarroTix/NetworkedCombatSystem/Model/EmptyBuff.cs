/*
 * A gain with no effect, used as the fallback when no other gain can be generated. It keeps
 * nothing from the base passed in, so Name, Desc and Icon each look up the single empty base from
 * GainBaseLoader on every read and return "N/A" when that base is missing.
 */
using EvteLio.SpaceHulk.MissionGains;

namespace GarroTix.NetworkedCombatSystem.Model {

    [System.Serializable]
    public class EmptyBuff : IGain {
        public EmptyBuff(EmptyBuffBase emptyBuffBase)
        {
        }

        public string Name
        {
            get
            {
                var buff = GainBaseLoader.Instance.GetEmptyBuffBase();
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
                var buff = GainBaseLoader.Instance.GetEmptyBuffBase();
                if ( buff == null ) {
                    return "N/A";
                }
                return Localizer.GetText( buff.DescKey );
            }
        }
        public string Icon
        {
            get
            {
                var buff = GainBaseLoader.Instance.GetEmptyBuffBase();
                if ( buff == null ) {
                    return "N/A";
                }
                return buff.Icon;
            }
        }
    }

}
