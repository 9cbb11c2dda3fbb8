/*
 * An event carrying the list of units to spawn, plus two flags for random placement and instant
 * spawning. Of these, this class's own serialization code writes and reads only the unit list,
 * under the key "spawnUnits", on top of what BaseEvent stores.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using GarroTix.NetworkedCombatSystem.Model;

namespace GarroTix.NetworkedCombatSystem {

    [System.Serializable]
    public class TerminatorsSpawnEvent : BaseEvent, IResultEvent {
        [CustomSerialized()]
        List<SHUnit> spawnUnits;

        //Deserialize
        protected TerminatorsSpawnEvent ( SerializationInfo info, StreamingContext context )
            : base( info, context )
        {
            // This key must match the one used in GetObjectData.
            spawnUnits = SerializationHelper.DeserializeList<SHUnit>( info, "spawnUnits" );
        }

        /// <summary>
        /// TerminatorsSpawnEvent
        /// </summary>        
        public TerminatorsSpawnEvent ( List<SHUnit> spawnUnits, bool random, bool instant ) : base()
        {
            // The caller's list reference is stored as is, so later changes to that list show
            // through SpawnUnits.
            this.spawnUnits = spawnUnits;
            RandomSpawn = random;
            Instant = instant;
        }

        //Serialize
        public override void GetObjectData ( SerializationInfo info, StreamingContext context )
        {
            base.GetObjectData( info, context );
            SerializationHelper.SerializeList<SHUnit>( info, "spawnUnits", spawnUnits );
        }

        public bool RandomSpawn { get; private set; }
        public bool Instant { get; private set; }

        public List<SHUnit> SpawnUnits { get { return spawnUnits; } }
    }

}
