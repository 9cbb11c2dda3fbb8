using System;
using System.Globalization;
using System.Xml;
using UnityEngine;

namespace GarroTix.Core
{
    /// <summary>
    /// Typed access to XML attributes and text nodes, callable as XmlHelper.X(node, ...) or as
    /// node.X(...). Values are written and read with the invariant culture; enums by name.
    /// </summary>
    public static class XmlHelper
    {
        /// <summary>
        /// A missing attribute gives default(T).
        /// </summary>
        public static T GetAttribute<T>(this XmlNode node, string name)
        {
            return GetAttribute(node, name, default(T));
        }

        public static T GetAttribute<T>(this XmlNode node, string name, T defaultValue)
        {
            XmlAttribute attribute = node.Attributes == null ? null : node.Attributes[name];
            if (attribute == null)
            {
                return defaultValue;
            }
            return Parse<T>(attribute.Value);
        }

        public static bool HasAttribute(this XmlNode node, string name)
        {
            return node.Attributes != null && node.Attributes[name] != null;
        }

        public static void SetAttribute(this XmlNode node, string name, object value)
        {
            ((XmlElement)node).SetAttribute(name, Convert.ToString(value, CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Reads the text of the child element childName; a missing child gives defaultValue.
        /// </summary>
        public static T ReadTextNode<T>(this XmlNode node, string childName, T defaultValue)
        {
            XmlNode child = node[childName];
            if (child == null)
            {
                return defaultValue;
            }
            return Parse<T>(child.InnerText);
        }

        /// <summary>
        /// Reads the x, y and z attributes; a missing one is 0.
        /// </summary>
        public static Vector3 XmlToVector3(XmlNode node)
        {
            return new Vector3(GetAttribute(node, "x", 0f), GetAttribute(node, "y", 0f), GetAttribute(node, "z", 0f));
        }

        /// <summary>
        /// Appends a child element named name, holding x, y and z, to parent.
        /// </summary>
        public static XmlNode Vector3ToXml(Vector3 vector, string name, XmlNode parent)
        {
            XmlDocument doc = parent as XmlDocument ?? parent.OwnerDocument;
            XmlElement node = doc.CreateElement(name);
            SetAttribute(node, "x", vector.x);
            SetAttribute(node, "y", vector.y);
            SetAttribute(node, "z", vector.z);
            parent.AppendChild(node);
            return node;
        }

        public static Vector2 XmlToVector2(XmlNode node)
        {
            return new Vector2(GetAttribute(node, "x", 0f), GetAttribute(node, "y", 0f));
        }

        /// <summary>
        /// Creates an element named name holding x and y; the caller places it.
        /// </summary>
        public static XmlNode Vector2ToXml(Vector2 vector, string name, XmlDocument doc)
        {
            XmlElement node = doc.CreateElement(name);
            SetAttribute(node, "x", vector.x);
            SetAttribute(node, "y", vector.y);
            return node;
        }

        private static T Parse<T>(string value)
        {
            Type type = typeof(T);
            if (type.IsEnum)
            {
                return (T)Enum.Parse(type, value);
            }
            return (T)Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }
}
