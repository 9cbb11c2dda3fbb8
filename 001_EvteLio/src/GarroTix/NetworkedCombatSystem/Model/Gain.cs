/*
 * Creates and carries one mission gain. GenerateGain asks GainBaseLoader which gain types are
 * still open given the gains already held, draws one, and builds the matching XPBuff, CombatBuff
 * or WeaponBuff from a base the loader offers. When no type is open, or the chosen builder finds
 * no base, it falls back to a gain that wraps EmptyBuff. Callers read the concrete buff through
 * the As* casts, and IsRelicWeapon scans a gain list for a weapon buff on a given weapon.
 * Serialization in both directions is handed to SerializationHelper.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

using EvteLio.SpaceHulk.MissionGains;

using UnityEngine;

namespace GarroTix.NetworkedCombatSystem.Model {

    [System.Serializable]
    public class Gain : ISerializable {
        public readonly GainType GainType;
        public readonly IGain GainBuff;
        
        /// <summary>
        /// Deserialization constructor required by ISerializable; every value comes from
        /// SerializationHelper, and this body does not set Used itself.
        /// </summary>
        protected Gain( SerializationInfo info, StreamingContext context ) 
        {
            SerializationHelper.Deserialize( this, info, context );
        }
        public Gain(GainType gainType, IGain gainBuff)
        {
            this.GainType = gainType;
            GainBuff = gainBuff;
            Used = false;
        }

        public void GetObjectData( SerializationInfo info, StreamingContext context )
        {
            SerializationHelper.Serialize( this, info, context );
        }

        /// <summary>
        /// currentGains is passed to every loader query, both for the open types and for the bases
        /// each builder draws from.
        /// </summary>
        public static Gain GenerateGain( List<Gain> currentGains )
        {
            var availableGainTypes = GainBaseLoader.Instance.GetAvailableGainTypes( currentGains );
            if ( availableGainTypes.Count == 0 )
            {
                return CreateEmptyBuffGain();
            }
     
            //Skip Empty Buff Gain
            var gainType = availableGainTypes[Random.Range(1, availableGainTypes.Count)];
            IGain gainBuff = null;
            // A type with no case here leaves gainBuff null, which leads to the error-and-fallback
            // path below.
            switch (gainType)
            {
                case GainType.XPBuff:
                    gainBuff = GetXPBuffGain( currentGains );
                    break;
                case GainType.CombatBuff:
                    gainBuff = GetCombatBuff( currentGains );
                    break;
                case GainType.WeaponBuff:
                    gainBuff = GetWeaponBuff( currentGains );
                    break;
            }
            // Also reached when the chosen builder found no base for its type.
            if ( gainBuff == null ) {
                Debug.LogError("GenerateGain => gainBuff could not be generated for GainType: "+gainType);
                return CreateEmptyBuffGain();
            }
            return new Gain( gainType, gainBuff );
        }

     
        /// <summary>
        /// If the loader has no empty base, GetEmptyBuffGain returns null, and the gain then has
        /// GainType.Empty with a null GainBuff.
        /// </summary>
        static Gain CreateEmptyBuffGain()
        {
            return new Gain(GainType.Empty, GetEmptyBuffGain());
        }
        
        static EmptyBuff GetEmptyBuffGain()
        {
            var emptyBuffBase = GainBaseLoader.Instance.GetEmptyBuffBase();
            if (emptyBuffBase == null) return null;

            return new EmptyBuff(emptyBuffBase);
        }

        static XPBuff GetXPBuffGain( List<Gain> currentGains )
        {
            // The loader hands back a single XP base or null, whereas the combat and weapon
            // queries return lists to draw from.
            var xpBuffBase = GainBaseLoader.Instance.GetXPBuffAvail( currentGains );
            if (xpBuffBase == null) return null;
            
            return new XPBuff( xpBuffBase );
        }
    
        static CombatBuff GetCombatBuff( List<Gain> currentGains )
        {
            var combatBuffAvail = GainBaseLoader.Instance.GetCombatBuffAvail( currentGains );
            if (combatBuffAvail.Count == 0) return null;
            
            // The upper bound is excluded, so any index from 0 to Count-1 can be picked.
            var combatBuffBase = combatBuffAvail[Random.Range(0, combatBuffAvail.Count)];
            return new CombatBuff( combatBuffBase );
        }
    
        static WeaponBuff GetWeaponBuff( List<Gain> currentGains )
        {
            var weaponBuffAvail = GainBaseLoader.Instance.GetWeaponBuffAvail( currentGains );
            if (weaponBuffAvail.Count == 0) return null;

            // Draws with the combat system's Random rather than the UnityEngine.Random used by the
            // other builders.
            var weaponBuffBase = ExtensionMethods.RandomFromList( GarroTix.NetworkedCombatSystem.Combat.Random, weaponBuffAvail );
            return new WeaponBuff( weaponBuffBase );
        }

        
        /// <summary>
        /// Starts false for generated gains; nothing in this class sets it to true.
        /// </summary>
        public bool Used { get; set; }
        
        /// <summary>
        /// Each As* cast returns null when GainBuff holds another buff type or is null.
        /// </summary>
        public XPBuff AsXPBuff()
        {
            return GainBuff as XPBuff;
        }
        
        public CombatBuff AsCombatBuff()
        {
            return GainBuff as CombatBuff;
        }
        
        public WeaponBuff AsWeaponBuff()
        {
            return GainBuff as WeaponBuff;
        }

        /// <summary>
        /// Returns true at the first weapon-buff gain that names weaponId. Gains of other types, or
        /// whose buff is not a WeaponBuff, are skipped, and an empty list gives false.
        /// </summary>
        public static bool IsRelicWeapon( List<Gain> currentGains, string weaponId )
        {
            foreach ( var gain in currentGains ) {
                if ( gain.GainType != GainType.WeaponBuff ) {
                    continue;
                }

                var weaponBuff = gain.AsWeaponBuff();
                if (weaponBuff == null) {
                    continue;
                }
                
                if ( weaponBuff.WeaponId == weaponId ) {
                    return true;
                }
            }
            return false;
        }
    }

}
