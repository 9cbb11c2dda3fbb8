/*
 * Wraps an Asset that is placed in the editor scene. Until PutToScene creates a
 * SceneAssetContainer, offset, rotation and scale live in fields; after that, those properties
 * read and write the container's local transform. The selection callbacks forward to the Asset and
 * set the container's Selected flag. ToXMLNode and FromXML save and load the placement and a
 * per-scene UId, and ToXMLNode also writes each SceneComponent's XML when a container exists.
 * GetComponentsData and SetComponentsData move editable component state between instances, keyed
 * by relative hierarchy path and type name, and Clone uses them to copy a placed asset.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using EvteLio.Helpers;
using EvteLio.TXEditor;
using GarroTix.Core;
using UnityEngine;

namespace EvteLio.TXEditor
{
    public class SceneAsset : EvteLio.TXEditor.ISelectable
    {
        #region ISelectable Members

        /// <summary>
        /// Set to the two handlers below in the constructor. If a caller replaces them, the Asset
        /// and the container are no longer notified through these properties.
        /// </summary>
        public Events.NoParams OnSelected { get; set; }
        public Events.NoParams OnDeselected { get; set; }

        #endregion
        Asset _asset;
        /// <summary>
        /// Null until PutToScene, and reset to null by RemoveFromScene. While it is set, it decides
        /// what Offset, Scale and Rotation return.
        /// </summary>
        SceneAssetContainer container;

        public SceneAsset(Asset asset)
        {
            Asset = asset;
            OnSelected = OnSelectedHandler;
            OnDeselected = OnDeselectedHandler;
        }

        public Asset Asset
        {
            get { return _asset; }
            private set { _asset = value; }
        }

        public void OnSelectedHandler()
        {
            Asset.OnSelected();

            // Unity's bool conversion on a UnityEngine.Object also treats a destroyed container as
            // absent, not only a null reference.
            if (container)
            {
                container.Selected = true;
            }
        }

        public void OnDeselectedHandler()
        {
            Asset.OnDeselected();
            
            if (container)
            {
                container.Selected = false;
            }
        }

        #region Transform

        /// <summary>
        /// Empty means no UId has been given yet; the getter fills it on first read.
        /// </summary>
        string _uid = string.Empty;
        /// <summary>
        /// Shared by all SceneAssets, so generated UIds stay distinct within the process. The UId
        /// setter moves it past any suffix that is loaded.
        /// </summary>
        static int uniqueCounter = 0;

        public string UId
        {
            get
            {
                // Example: the first read on an asset named Crate, with the counter at 3, gives
                // Crate_3 and moves the counter to 4. Later reads return the stored value.
                if (_uid == string.Empty)
                {

                    if (Asset != null)
                    {
                        _uid = Asset.Name + "_" + uniqueCounter;
                    }
                    else
                    {
                        _uid = "_" + uniqueCounter;
                    }
                    
                    uniqueCounter++;
                }
                return _uid;
            }
            set
            { 
                _uid = value;
                // Example: setting Crate_12 while the counter is 5 parses 12 and moves the counter
                // to 13, so the next generated UId cannot clash with the loaded one. A non-numeric
                // suffix makes TryParse output 0, which only moves a counter that is still at 0.
                int i = _uid.LastIndexOf('_');
                if (i > -1)
                {
                    int number = uniqueCounter;
                    int.TryParse(_uid.Substring(i+1), out number);

                    if (number >= uniqueCounter)
                    {
                        uniqueCounter = number + 1;
                    }
                }
            }

        }

        Vector3 _offset = Vector3.zero;
        public Vector3 Offset
        {
            get {
                // Each read copies the container's local position into the field. After
                // RemoveFromScene, the property returns the value last read or written, which need
                // not be the final transform.
                if (container != null)
                {
                    _offset = container.transform.localPosition;
                }

                return _offset;
            }

            set
            {
                _offset = value;
                if (container != null)
                {
                    container.transform.localPosition = _offset;
                }
            }
        }

        /// <summary>
        /// Uses the same caching as Offset: the container when present, otherwise the field.
        /// </summary>
        Vector3 _scale = Vector3.one;
        public Vector3 Scale
        {
            get
            {
                if (container != null)
                {
                    _scale = container.transform.localScale;
                }

                return _scale;
            }

            set
            {
                _scale = value;
                if (container != null)
                {
                    container.transform.localScale = _scale;
                }
            }
        }

        Quaternion _rotation = Quaternion.identity;
        public Quaternion Rotation
        {
            get
            {
                if (container != null)
                {
                    _rotation = container.transform.localRotation;
                }
                return _rotation;
            }
            set
            {
                _rotation = value;
                if (container != null)
                {
                    container.transform.localRotation = _rotation;
                }
            }
        }

        #endregion

        /// <summary>
        /// Reuses an existing container and re-parents it under the scene root if it was moved
        /// elsewhere. Otherwise CreateContainer builds one for this SceneAsset. Repeated calls
        /// return the same container.
        /// </summary>
        public SceneAssetContainer PutToScene()
        {
            if (container != null)
            {
                if (container.transform.parent != SceneManager.Instance.SceneContainer)
                {
                    container.transform.parent = SceneManager.Instance.SceneContainer;
                }
                return container;
            }

            container = SceneAssetContainer.CreateContainer(this);

            return container;
        }

        public void RemoveFromScene()
        {
            if (container == null)
            {
                return;
            }
            
            // Unity defers Destroy to the end of the frame. Clearing the reference at once makes
            // the transform properties fall back to their fields straight away.
            UnityEngine.Object.Destroy(container.gameObject);
            container = null;
        }

        public SceneAssetContainer GetContainer()
        {
            return container;
        }

        /// <summary>
        /// Creates a new SceneAsset for the same Asset instance with the current transform; the
        /// clone gets its own UId on first read. If this asset is in the scene, the clone is placed
        /// too and receives this asset's editable component states.
        /// </summary>
        public SceneAsset Clone()
        {
            SceneAsset clone = new SceneAsset(Asset);

            // The clone has no container yet, so these assignments only set its fields.
            clone.Offset = Offset;
            clone.Rotation = Rotation;
            clone.Scale = Scale;

            if (container != null)
            {
                SceneAssetContainer assetCont = clone.PutToScene();
                assetCont.transform.parent = SceneManager.Instance.SceneContainer;
                clone.container = assetCont;
                assetCont.SceneAsset = clone; // this is not good but SceneAssetContainer needs SceneAsset in its clones
                assetCont.transform.name = clone.UId;
                // Component state is copied only when the source is in the scene, because
                // GetComponentsData returns null without a container; the copy is linked to the
                // source's group only by LinkToComponents (shift and ctrl).
                var data = GetComponentsData();
                foreach (var state in data.Values) state.Remove("Linked");
                clone.SetComponentsData(data);
            }
            
            return clone;
        }

        /// <summary>
        /// Both this asset and source must be placed and must share the same child hierarchy. For
        /// each editable SceneComponent here, it finds the component of the same type at the same
        /// relative path under source and passes it to LinkTo.
        /// </summary>
        public void LinkToComponents(SceneAsset source)
        {
            // link the sceneassets components to match those of the source asset
            int removeCount = TransformHelper.GetHierarchy(container.gameObject).Length;
            SceneComponent[] srcComps = container.GetComponentsInChildren<SceneComponent>();
            foreach (SceneComponent comp in srcComps)
            {
                if (comp is IEditableComponent)
                {
                    string path = TransformHelper.GetHierarchy(comp.gameObject);
                    path = path.Substring(removeCount);
                    string compName = comp.GetType().Name;

                    SceneComponent otherComp = TransformHelper.FindChildRecursively(source.container.transform, path).GetComponent(compName) as SceneComponent;
                    comp.LinkTo(otherComp as IEditableComponent);
                }
            }
        }

        #region XML
        /// <summary>
        /// Writes assetId, uid, an embedded Asset node for grouped assets, tileId in Piece mode and
        /// a Transform element. Only when the asset is placed does it also write a ComponentData
        /// element, with each component tagged by transformPath. FromXML reads back everything
        /// except tileId and ComponentData.
        /// </summary>
        public XmlNode ToXMLNode(XmlDocument doc)
        {
            XmlNode node = doc.CreateNode(XmlNodeType.Element, "SceneAsset", string.Empty);
            node.Attributes.Append(doc.CreateAttribute("assetId")).Value = Asset.Id.ToString();

            node.Attributes.Append(doc.CreateAttribute("uid")).Value = UId;

            // A group's asset is made in the editor, not read from Data/Assets, so it is saved
            // with the scene asset that places it.
            if (Asset.SubAssets.Length > 0)
            {
                node.AppendChild(Asset.ToXMLNode(doc));
            }
            
            if (MenuManager.Instance.Mode == EditorMode.Piece)
            { 
                int tileId = SceneManager.Instance.GetTileIdByRealWorldPosition(Offset);
                node.Attributes.Append(doc.CreateAttribute("tileId")).Value = tileId.ToString();
            }
            
            XmlNode data = doc.CreateElement("Transform");
            node.AppendChild(data);
            
            Vector3ToXmlNode(this.Offset, "position", data);
            // Rotation is stored as Euler angles in degrees and rebuilt with Quaternion.Euler. The
            // loaded angles can differ from the saved ones while still describing the same
            // rotation.
            Vector3ToXmlNode(this.Rotation.eulerAngles, "rotation", data);
            Vector3ToXmlNode(this.Scale, "scale", data);

            if (container != null)
            {
                var sceneComponents = container.GetComponentsInChildren<SceneComponent>();
                
                data = doc.CreateElement("ComponentData");
                foreach (var sceneComponent in sceneComponents)
                {
                    // Components whose ToXml returns null are left out of ComponentData.
                    var componentXmlNode = sceneComponent.ToXml(doc);
                    
                    if (componentXmlNode != null)
                    {
                        componentXmlNode.Attributes.Append(doc.CreateAttribute("transformPath")).Value = sceneComponent.TransformPath;
                        data.AppendChild(componentXmlNode);
                    }
                }
                
                node.AppendChild(data);
            }

            return node;
        }
        public static SceneAsset FromXML(XmlNode node)
        {
            // assetId must be a valid Guid string. uid is optional, and when it is missing a new
            // UId is generated on first read. A group's asset is read (and registered) from its
            // saved Asset node.
            XmlNode assetNode = node.SelectSingleNode("Asset");
            // When an embedded Asset node is present it wins, and assetId is not read at all.
            SceneAsset result = new SceneAsset(assetNode != null ? Asset.FromXML(assetNode) : Asset.GetAssetFromId(new Guid(node.Attributes["assetId"].Value)));
            
            if (node.Attributes["uid"] != null)
            {
                // Going through the UId setter keeps the shared counter ahead of the loaded
                // suffix.
                result.UId = node.Attributes["uid"].Value;
            }
            
            // All three Transform children must exist, because XmlNodeToVector3 reads their
            // attributes without checks. The new SceneAsset has no container, so these assignments
            // only set its fields.
            result.Offset = XmlNodeToVector3(node.SelectSingleNode("Transform/position"));
            result.Rotation = Quaternion.Euler(XmlNodeToVector3(node.SelectSingleNode("Transform/rotation")));
            result.Scale = XmlNodeToVector3(node.SelectSingleNode("Transform/scale"));

            return result;
        }

        /// <summary>
        /// Appends the new element to parent and also returns it.
        /// </summary>
        public static XmlNode Vector3ToXmlNode(Vector3 vector, string nodeName, XmlNode parent)
        {
            XmlDocument doc = parent.OwnerDocument;

            XmlNode xmlvector = doc.CreateNode(XmlNodeType.Element, nodeName, string.Empty);
            xmlvector.Attributes.Append(doc.CreateAttribute("x")).Value = vector.x.ToString();
            xmlvector.Attributes.Append(doc.CreateAttribute("y")).Value = vector.y.ToString();
            xmlvector.Attributes.Append(doc.CreateAttribute("z")).Value = vector.z.ToString();

            parent.AppendChild(xmlvector);

            return xmlvector;
        }

        /// <summary>
        /// Expects the x, y and z attributes to all be present on the node.
        /// </summary>
        public static Vector3 XmlNodeToVector3(XmlNode node)
        {
            Vector3 result = Vector3.zero;
            result.x = node.Attributes["x"].InnerText.ParseFloat();
            result.y = node.Attributes["y"].InnerText.ParseFloat();
            result.z = node.Attributes["z"].InnerText.ParseFloat();

            return result;
        }
        #endregion

        #region Component Data
        /// <summary>
        /// Returns null when the asset is not placed. Each key is the component's path relative to
        /// the container, then ':', then its type name. Two editable components of the same type on
        /// one GameObject would produce the same key, and Add throws on that.
        /// </summary>
        public Dictionary<string, Dictionary<string, object>> GetComponentsData()
        {
            if (container == null) return null;
            var result = new Dictionary<string, Dictionary<string, object>>();
            int removeCount = TransformHelper.GetHierarchy(container.gameObject).Length;
            SceneComponent[] comps = container.GetComponentsInChildren<SceneComponent>();
            foreach (SceneComponent comp in comps)
            {
                if (comp is IEditableComponent)
                {
                    string key = TransformHelper.GetHierarchy(comp.gameObject);
                    key = key.Substring(removeCount) + ":" + comp.GetType().Name;
                    result.Add(key, (comp as IEditableComponent).GetComponentState());
                }
            }

            return result;
        }


        /// <summary>
        /// Reverses GetComponentsData. It splits each key at the first ':' into relative path and
        /// type name; for example, a/b:WallComp gives path a/b and name WallComp. It then finds
        /// that component under this container and applies the state with includeLinked true. A
        /// container with a matching hierarchy is required.
        /// </summary>
        public void SetComponentsData(Dictionary<string, Dictionary<string, object>> data)
        {
            foreach (var item in data)
            {
                string path = item.Key.Substring(0, item.Key.IndexOf(':'));
                string componentName = item.Key.Substring(path.Length+1);

                IEditableComponent comp = TransformHelper.FindChildRecursively(container.transform, path).GetComponent(componentName) as IEditableComponent;

                comp.SetComponentState(item.Value, true);
            }
        }

    #endregion
    }



}
