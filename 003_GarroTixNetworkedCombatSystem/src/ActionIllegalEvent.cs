using System;
using System.Runtime.Serialization;

namespace GarroTix.NetworkedCombatSystem
{
    /// <summary>
    /// Result of an action that was refused: nothing changed.
    /// </summary>
    [Serializable]
    public class ActionIllegalEvent : BaseEvent, IResultEvent
    {
        protected ActionIllegalEvent(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public ActionIllegalEvent()
        {
        }
    }
}
