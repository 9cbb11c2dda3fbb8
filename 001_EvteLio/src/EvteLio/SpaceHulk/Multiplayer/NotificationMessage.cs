/*
 * Builds a notification from one colon-split server entry, such as the ones NotificationsReader
 * parses. Field 0 is ignored here. Field 1 holds an integer id, field 2 holds the name of a
 * NotificationMessageType member, and field 3 holds comma-separated arguments.
 */
using System.Collections.Generic;
using GarroTix.Core;

namespace EvteLio.SpaceHulk.Multiplayer
{
    public class NotificationMessage
    {

        private int id = -1;
        private NotificationMessageType type;
        private List<string> arguments;

        /// <summary>
        /// For example, {"not", " 12", "TurnStarted", "34, x"} gives id 12, type TurnStarted and
        /// arguments ["34", "x"]. A non-numeric id makes Convert.ToInt32 throw FormatException, and
        /// an unknown type name makes Enum.Parse throw. An array shorter than four elements throws
        /// IndexOutOfRangeException.
        /// </summary>
        private NotificationMessage(string[] notificationSplit)
        {
            id = System.Convert.ToInt32(notificationSplit[1].Trim());
            type = (NotificationMessageType)System.Enum.Parse(typeof(NotificationMessageType), notificationSplit[2].Trim());
            arguments = new List<string>();
            // String.Split always returns at least one element, so Arguments is never empty. An
            // empty field 3 yields a single "" argument.
            string[] splitArguments = notificationSplit[3].Split(',');
            foreach (string argument in splitArguments)
            {
                arguments.Add(argument.Trim());
            }
        }

        public int Id
        {
            get
            {
                return id;
            }
        }

        public NotificationMessageType Type
        {
            get
            {
                return type;
            }
        }

        public List<string> Arguments
        {
            get
            {
                return arguments;
            }
        }

        public static NotificationMessage FromStringArray(string[] notificationSplit)
        {
            NotificationMessage notification = new NotificationMessage(notificationSplit);
            return notification;
        }

        public override string ToString()
        {
            // For the example above this yields "12:TurnStarted\narg: 34\narg: x\n", one line per
            // argument.
            string retVal = id + ":" + type + "\n";
            foreach (string arg in arguments)
            {
                retVal += "arg: " + arg + "\n";
            }
            return retVal;
        }
    }
}
