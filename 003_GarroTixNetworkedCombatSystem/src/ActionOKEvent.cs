using System;
using System.Runtime.Serialization;

namespace GarroTix.NetworkedCombatSystem
{
    /// <summary>
    /// Result of an action that was carried out and has no event of its own to show.
    /// </summary>
    [Serializable]
    public class ActionOKEvent : BaseEvent, IResultEvent
    {
        protected ActionOKEvent(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public ActionOKEvent()
        {
        }
    }
}
