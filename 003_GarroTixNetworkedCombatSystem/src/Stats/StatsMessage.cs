/*
 * A statistics record made of a name, an integer value and a set of keys; the dictionary serves as
 * a set and all its values stay 0. The name is always one of the keys, so matching by keys also
 * matches by name. Records are compared by key subset, summed with Agregate, copied empty with
 * CreateEmpty and stored as XML attributes.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml;
using GarroTix.Core;

namespace GarroTix.NetworkedCombatSystem.Stats
{
    [Serializable]
	public class StatsMessage : ISerializable
    {
        [CustomSerialized]
        private Dictionary<string, int> keys;
        private int statsValue = 0;
        private string messageName = "";

        protected StatsMessage(SerializationInfo info, StreamingContext context)
        {
            SerializationHelper.Deserialize(this, info, context);
            keys = SerializationHelper.DeserializeDictionary<string, int>(info, "keys");
        }

        /// <summary>
        /// Example: ("kill", 2, "melee") gives keys {melee, kill} and value 2; repeated keys
        /// collapse into one.
        /// </summary>
        public StatsMessage(string messageName, int val, params string[] testKeys)
        {
            keys = new Dictionary<string, int>();
            foreach (string sec in testKeys)
            {
                keys[sec] = 0;
            }
            keys[messageName] = 0;
            this.messageName = messageName;
            statsValue = val;
        }

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            SerializationHelper.Serialize(this, info, context);
            SerializationHelper.SerializeDictionary<string, int>(info, "keys", keys);
        }

        public string MessageName
        {
            get { return messageName; }
        }

        public Dictionary<string, int> Keys
        {
            get { return keys; }
        }

        public int StatsValue
        {
            get { return statsValue; }
        }

        /// <summary>
        /// True when this record has the name and every test key among its keys; extra keys here do
        /// not matter. Example: for keys {melee, kill}, ("kill") and ("kill", "melee") match, but
        /// ("kill", "ranged") does not.
        /// </summary>
        public bool Matches(string messageName, params string[] testKeys)
        {
            int v;
            if (!keys.TryGetValue(messageName, out v))
            {
                return false;
            }
            foreach (string secName in testKeys)
            {
                if (!keys.TryGetValue(secName, out v))
                {
                    return false;
                }
            }
            return true;
        }

        public bool Matches(StatsMessage message)
        {
            int v;
            // Every key of the other record, including its name, must be present here, though this
            // record may have more.
            foreach (string secName in message.Keys.Keys)
            {
                if (!keys.TryGetValue(secName, out v))
                {
                    return false;
                }
            }
            return true;
        }

        public void Agregate(StatsMessage mes)
        {
            // Only the value is summed; names and keys are neither compared nor merged.
            statsValue += mes.statsValue;
        }

        private StatsMessage()
        {
        }


        /// <summary>
        /// Empty copy with same key list;
        /// </summary>
        public StatsMessage CreateEmpty()
        {
            StatsMessage m = new StatsMessage();
            // The copy gets its own dictionary, so changing its keys leaves this record unchanged.
            m.keys = new Dictionary<string, int>(Keys);
            m.messageName = messageName;
            m.statsValue = 0;
            return m;
        }

        public void ToXml(XmlNode node)
        {
            XmlHelper.SetAttribute(node, "_name", messageName);
            XmlHelper.SetAttribute(node, "_val", statsValue);
            foreach (string key in keys.Keys)
            {
                // Each key becomes an attribute with value "*", which FromXml uses to tell keys
                // apart from _name and _val.
                XmlHelper.SetAttribute(node, key, "*");
            }
        }

        public static StatsMessage FromXml(XmlNode node)
        {
            StatsMessage record = new StatsMessage();
            record.messageName = XmlHelper.GetAttribute<string>(node, "_name");
            record.statsValue = XmlHelper.GetAttribute<int>(node, "_val");
            record.keys = new Dictionary<string, int>();
            foreach (XmlAttribute attr in node.Attributes)
            {
                // The name was also written as a "*" key, so it comes back in the key set.
                if (attr.Value == "*")
                {
                    record.keys[attr.Name] = 0;
                }
                
            }
            return record;
        }

    }
}
