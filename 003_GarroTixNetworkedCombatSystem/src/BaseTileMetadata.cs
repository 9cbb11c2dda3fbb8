/*
 * Base for pieces of metadata that attach to a tile, carrying display properties, an XML round
 * trip and add/remove hooks. ToXml writes a "Meta" element tagged with the concrete type's full
 * name. CreateFromXml rebuilds the object by resolving that name, creating an instance through the
 * parameterless constructor and letting the subclass's FromXml restore its fields. A container
 * calls Added and Removed, which record the owning tile and forward to the overridable HandleAdd
 * and HandleRemove. Types lists the base type and every subclass found by reflection, built once
 * on first access.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Reflection;
using GarroTix.Core;
using UnityEngine;

namespace GarroTix.NetworkedCombatSystem
{
    [Serializable]
    public abstract class BaseTileMetadata
    {
        protected TileModel tile = null;

        public BaseTileMetadata()
        {
        }

        public TileModel Tile { get { return tile; } }
        [NonSerialized]
        public static List<Type> types = null;

        public static List<Type> Types
        {
            get
            {
                // The assembly scan runs on the first read only, so assemblies loaded after that
                // are not in the cached list.
                if(types == null)
                {
                    types = CollectTypes();
                }
                return types;
            }
        }

        private static List<Type> CollectTypes()
        {
            List<Type> types = new List<Type>();
            // The base type is always the first entry, and IsSubclassOf also matches indirect and
            // abstract subclasses.
            types.Add(typeof(BaseTileMetadata));
            foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                foreach (Type t in asm.GetTypes())
                {
                    if (t.IsSubclassOf(typeof(BaseTileMetadata)))
                    {
                        types.Add(t);
                    }

                }
            }
            return types;
        }

        public virtual string HumanName { get { return "Base"; } }

        public virtual string ShortName { get { return ""; } }

        public virtual string Code { get { return GetType().Name; } }

        public virtual bool MultiplePlacement { get { return true; } }

        public virtual string Group { get { return ""; } }

        public virtual bool InspectorGUI()
        {
            return false;
        }

        public virtual XmlNode ToXml(XmlDocument doc)
        {
            XmlNode node = doc.CreateElement("Meta");
            // CreateFromXml depends on this Type attribute, so an override that builds its own
            // node without it cannot be read back.
            XmlHelper.SetAttribute(node, "Type", GetType().FullName);
            return node;
        }

        public virtual void FromXml(XmlNode node)
        {
        }

        public static BaseTileMetadata CreateFromXml(XmlNode node)
        {
            string typeStr = XmlHelper.GetAttribute<string>(node, "Type");
            Type type = Configuration.GetType(typeStr);
            // A node naming the base type yields no object rather than an instance of the abstract
            // class. An unresolved name logs an error and also returns null, and
            // MetaObjectsContainer skips both cases.
            if(type == typeof(BaseTileMetadata))
            {
                return null;
            }
            if (type == null)
            {

                Debug.LogError("Cannot create object of type: " + typeStr);
                return null;
            }
            BaseTileMetadata meta = Activator.CreateInstance(type) as BaseTileMetadata;
            meta.FromXml(node);
            return meta;
        }

        public virtual BaseTileMetadata Clone()
        {
            return ObjectCopier.Clone(this);
        }

        public void Added(TileModel tile)
        {
            // The tile is stored before HandleAdd runs, so a handler can already use Tile; Removed
            // leaves it set.
            this.tile = tile;
            HandleAdd(tile);
        }

        public void Removed(TileModel tile)
        {
            HandleRemove(tile);
        }

        protected virtual void HandleAdd(TileModel tile)
        {

        }

        protected virtual void HandleRemove(TileModel tile)
        {

        }

        public static int SafeInt(string val)
        {
            return DataHelper.ParseInt(val);
        }

    }


}
