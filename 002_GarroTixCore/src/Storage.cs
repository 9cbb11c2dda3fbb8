using System.Collections.Generic;
using System.Xml;
using UnityEngine;

namespace GarroTix.Core
{
    /// <summary>
    /// Loads XML data files shipped as text resources (paths under a Resources folder, without
    /// extension).
    /// </summary>
    public static class Storage
    {
        /// <summary>
        /// Null when there is no such resource.
        /// </summary>
        public static XmlDocument LoadXmlResource(string path)
        {
            TextAsset asset = Resources.Load(path, typeof(TextAsset)) as TextAsset;
            if (asset == null)
            {
                return null;
            }
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(asset.text);
            return doc;
        }

        /// <summary>
        /// Every text resource in the folder, one document each; empty when there are none.
        /// </summary>
        public static List<XmlDocument> LoadXmlResources(string folder)
        {
            List<XmlDocument> docs = new List<XmlDocument>();
            foreach (Object asset in Resources.LoadAll(folder, typeof(TextAsset)))
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(((TextAsset)asset).text);
                docs.Add(doc);
            }
            return docs;
        }
    }
}
