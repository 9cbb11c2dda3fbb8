/*
 * Holds per-achievement progress records, each a serializable subclass of AchievementData with the
 * counters, flags or unit ids one achievement needs while play is tracked. Every class has a
 * public parameterless constructor that sets the starting values, and a protected constructor
 * taking SerializationInfo and StreamingContext that hands that data to the base class during
 * deserialization. KeepYourDistanceData and MeleeMayhemData each pair a Started and a Failed flag
 * and expose one method that combines them. The classes do not refer to one another; they share
 * only their base type.
 */
using System;
using System.Collections;
using Game.Model;
using Game.Model.Achievements;
using GarroTix.Core;
using UnityEngine;

namespace Game.Model.Achievements
{
    [Serializable]
    public class AstartesData : AchievementData, System.Runtime.Serialization.ISerializable
    {
        /// <summary>
        /// The runtime calls this constructor when it deserializes the object; it passes info and
        /// context straight to AchievementData.
        /// </summary>
        protected AstartesData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }

        public AstartesData()
        {
            // A new record starts with CPUsed false.
            CPUsed = false;
        }

        public bool CPUsed { get; set; }
    }

    [Serializable]
    public class ClawsData : AchievementData, System.Runtime.Serialization.ISerializable
    {
        protected ClawsData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }

        public ClawsData()
        {
            // The list starts empty rather than null, so callers can add to it at once. The
            // private setter means only this class can swap in another list instance. ArrayList is
            // untyped, so it holds its elements as object.
            CATRecepients = new ArrayList();
        }

        public ArrayList CATRecepients { get; private set; }
    }

    [Serializable]
    public class DutyData : AchievementData, System.Runtime.Serialization.ISerializable
    {
        protected DutyData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }

        public DutyData()
        {
            // A new record starts with the counter at zero.
            ExitedMarines = 0;
        }

        public int ExitedMarines { get; set; }
    }

    [Serializable]
    public class KeepYourDistanceData : AchievementData
    {
        protected KeepYourDistanceData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }

        public KeepYourDistanceData()
        {
            // Both flags start false, so CheckRangedOnly returns false until Started is set.
            Started = false;
            Failed = false;
        }

        /// <summary>
        /// Overrides the base method but adds no values of its own; it only calls
        /// AchievementData.GetObjectData.
        /// </summary>
        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            base.GetObjectData(info, context);
        }

        public bool Failed { get; set; }
        public bool Started { get; set; }

        /// <summary>
        /// Returns true only when Started is true and Failed is false. For example, Started true
        /// and Failed false gives true, while Started true and Failed true gives false. Once Failed
        /// is set, the result stays false for as long as Failed remains true.
        /// </summary>
        public bool CheckRangedOnly()
        {
            return !Failed && Started;
        }
    }

    [Serializable]
    public class KilledGSData : AchievementData, System.Runtime.Serialization.ISerializable
    {
        protected KilledGSData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }

        public KilledGSData()
        {
            // The kill count starts at zero for a new record.
            KilledGenestealers = 0;
        }

        public int KilledGenestealers { get; set; }
    }

    [Serializable]
    public class MeleeMayhemData : AchievementData
    {
        protected MeleeMayhemData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }

        public MeleeMayhemData()
        {
            // Both flags start false, so CheckMeleeOnly returns false until Started is set.
            Started = false;
            Failed = false;
        }

        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            base.GetObjectData(info, context);
        }

        public bool Failed { get; set; }
        public bool Started { get; set; }

        /// <summary>
        /// Uses the same rule as CheckRangedOnly: true only when Started is true and Failed is
        /// false.
        /// </summary>
        public bool CheckMeleeOnly()
        {
            return !Failed && Started;
        }
    }

    [Serializable]
    public class PurgingFlameData : AchievementData, System.Runtime.Serialization.ISerializable
    {
        protected PurgingFlameData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }

        public PurgingFlameData()
        {
            // The room count starts at zero for a new record.
            CleansedRooms = 0;
        }

        public int CleansedRooms { get; set; }
    }

    [Serializable]
    public class RedThirstData : AchievementData, System.Runtime.Serialization.ISerializable
    {
        protected RedThirstData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }

        public RedThirstData()
        {
            KilledGenestealers = 0;
        }

        public int KilledGenestealers { get; set; }
    }

    [Serializable]
    public class RelicBearerData : AchievementData, System.Runtime.Serialization.ISerializable
    {
        protected RelicBearerData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }

        public RelicBearerData()
        {
            // The starting value is -1, so code can compare FirstBearerUnitId with -1 to tell
            // whether a unit id has been stored yet.
            FirstBearerUnitId = -1;
        }

        public int FirstBearerUnitId { get; set; }
    }

    [Serializable]
    public class StandAgainstData : AchievementData, System.Runtime.Serialization.ISerializable
    {
        protected StandAgainstData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }

        public StandAgainstData()
        {
            // A new record starts with ControlRoomDeflorated false.
            ControlRoomDeflorated = false;
        }
        public bool ControlRoomDeflorated { get; set; }
    }

    [Serializable]
    public class StandTogetherData : AchievementData, System.Runtime.Serialization.ISerializable
    {
        protected StandTogetherData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }

        public StandTogetherData()
        {
            // The counter and the flag start independently, at zero and false; neither setter
            // changes the other.
            ExitedMarines = 0;
            ExitedFast = false;
        }

        public int ExitedMarines { get; set; }
        public bool ExitedFast { get; set; }
    }
}
