/*
 * Holds the fixed data behind each gain: a localization key for its name, one for its description,
 * and an icon. EmptyBuffBase adds nothing, while XPBuffBase adds a bonus range whose two bounds
 * can both come up when an XPBuff rolls its value.
 */
using GarroTix.NetworkedCombatSystem.Model;

namespace EvteLio.SpaceHulk.MissionGains {
    public class BuffBase {
        public readonly string NameKey;
        public readonly string DescKey;
        public readonly string Icon;

        public BuffBase( string nameKey, string descKey, string icon )
        {
            NameKey = nameKey;
            DescKey = descKey;
            Icon = icon;
        }
    }

    public class EmptyBuffBase : BuffBase
    {
        public EmptyBuffBase( string nameKey, string descKey, string icon ) : base( nameKey, descKey, icon )
        {
        }
    }

    public class XPBuffBase : BuffBase
    {
        public readonly int MinBonus;
        public readonly int MaxBonus;

        public XPBuffBase( string nameKey, string descKey, int minBonus, int maxBonus, string icon ) : base( nameKey, descKey, icon )
        {
            MinBonus = minBonus;
            MaxBonus = maxBonus;
        }
    }
    
}
