/*
 * Serializable base for achievement data. It implements ISerializable by passing itself, the
 * SerializationInfo and the StreamingContext to SerializationHelper, both when it is written and
 * when it is read back.
 */
using GarroTix.NetworkedCombatSystem;
using SHSerializationInfo = System.Runtime.Serialization.SerializationInfo;
using System;

namespace Game.Model.Achievements
{
    [System.Serializable()]
    public class AchievementData : System.Runtime.Serialization.ISerializable
    {
        //Deserialization constructor.
        protected AchievementData( SHSerializationInfo info, System.Runtime.Serialization.StreamingContext context )
        {
            SerializationHelper.Deserialize( this, info, context );
        }


        //Serialization constructor.
        public AchievementData()
        {
        }
        //Serialization

        public virtual void GetObjectData( SHSerializationInfo info, System.Runtime.Serialization.StreamingContext context )
        {
            // This method is virtual, so a derived class may override it. The base version only
            // delegates to SerializationHelper.
            SerializationHelper.Serialize( this, info, context );
        }
    }
}
