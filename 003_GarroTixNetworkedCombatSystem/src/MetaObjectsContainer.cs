/*
 * Keeps an ordered list of tile metadata for an owner object and finds entries by type. When the
 * owner is a TileModel, adding or removing an entry calls that entry's Added or Removed with the
 * tile; for any other owner the list changes without notification. The list can be written to, and
 * rebuilt from, a "MetaObjects" XML element whose children are BaseTileMetadata nodes.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace GarroTix.NetworkedCombatSystem
{
    [Serializable]
    public class MetaObjectsContainer
    {
        [CustomSerialized]
        protected List<BaseTileMetadata> metaObjects = new List<BaseTileMetadata>();

        public static readonly string MetaObjectsNodeName = "MetaObjects";

        public MetaObjectsContainer(object parent)
        {
            Parent = parent;
        }


        public object Parent { get; private set; }

        public List<BaseTileMetadata> MetaObjects { get { return metaObjects; } }

        /// <summary>
        /// Returns or replaces the list itself, with no Added or Removed callbacks for the entries
        /// involved.
        /// </summary>
        public List<BaseTileMetadata> FullMetaObjectsList {
            get
            {
                return metaObjects;
            }
            set
            {
                metaObjects = value;
            }
        }

        public List<T> FindMetaObjects<T>()where T:BaseTileMetadata
        {
            List<T> res = new List<T>();
            foreach (BaseTileMetadata obj in metaObjects)
            {
                // The as cast also matches subclasses of T.
                T t = obj as T;
                if (t != null)
                {
                    res.Add(t);
                }
            }
            return res;
        }


        public T FindMetaObject<T>() where T : BaseTileMetadata
        {
            List<T> res = FindMetaObjects<T>();
            if (res.Count > 0)
            {
                // Returns the first match in list order, or null when there is none.
                return res[0];
            }
            else
            {
                return null;
            }
        }

        public XmlNode MetaObjectsToXml(XmlDocument doc)
        {
            XmlElement node = doc.CreateElement(MetaObjectsNodeName);
            foreach (BaseTileMetadata obj in metaObjects)
            {
                node.AppendChild(obj.ToXml(doc));
            }
            return node;

        }

        public void MetaObjectsFromXml(XmlNode node)
        {
            // Old entries are dropped without a Removed call, and children that CreateFromXml
            // cannot build are skipped.
            metaObjects.Clear();
            foreach (XmlNode child in node.ChildNodes)
            {
                BaseTileMetadata meta = BaseTileMetadata.CreateFromXml(child);
                if (meta != null)
                {
                    metaObjects.Add(meta);
                    Added(meta);
                }

            }


        }

        public void AddMetaObject(BaseTileMetadata obj)
        {

            // Contains uses Equals, so adding the same entry twice leaves one copy and triggers
            // one Added call.
            if (metaObjects.Contains(obj))
            {
                return;
            }
            metaObjects.Add(obj);
            Added(obj);
            
        }

        public void RemoveMetaObject(BaseTileMetadata obj)
        {
            if (metaObjects.Contains(obj))
            {
                metaObjects.Remove(obj);
                Removed(obj);

            }
        }

        private void Added(BaseTileMetadata meta)
        {
            // Metadata only learns its tile when the parent is a TileModel.
            TileModel tile = Parent as TileModel;
            if(tile == null)
            {
                return;
            }
            meta.Added(tile);
        }

        private void Removed(BaseTileMetadata meta)
        {
            TileModel tile = Parent as TileModel;
            if (tile == null)
            {
                return;
            }
            meta.Removed(tile);
        }

    }
}
