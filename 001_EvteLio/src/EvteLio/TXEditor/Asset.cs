/*
 * Describes a placeable editor asset, keeps it in the shared AssetsManager lookups and converts it
 * to and from an XML element. Construction adds the object to AssetsByIndex, while AssetsById
 * changes only through the private Id setter. FromXML resolves the id through GetAssetFromId
 * first. A known id therefore refills the registered object in place, and an unknown id registers
 * a new one. Sub assets go through SceneAsset's own XML methods.
 */
using UnityEngine;
using System;
using System.Xml;

namespace EvteLio.TXEditor
{
  public class Asset : ISelectable
  {
    public GameObject Prefab;
    
    public AssetType Type;
    
    public string Icon;
    
    public string Category;
    
    public bool ShowTileMarker;
    
    public bool CreateMeshCollider = true;
    
    public bool HideFromEndUser = true;
    
    /// <summary>
    /// Only x is written to XML, and reading sets x and y to the same value. So (2, 3) is saved as
    /// 2 and reloaded as (2, 2).
    /// </summary>
    public Vector2 Snapping = new Vector2(2, 2);
    
    public string Tag = "Model";
    
    public string Name { get; set; }
    
    public int Quantity { get; set; }
    
    public bool Selected { get; private set; }
    
    public SceneAsset[] SubAssets = new SceneAsset[0];
    
    
    public void OnSelectedHandler()
    {
      Selected = true;
    }
    
    public void OnDeselectedHandler()
    {
      Selected = false;
    }

    /// <summary>
    /// The setter removes the entry under the old id, then stores this object under the new one. It
    /// overwrites any asset already registered with that id.
    /// </summary>
    public Guid Id
    {
      get
      {
        return _id; 
      }
      
      private set
      {
        if (AssetsManager.Instance.AssetsById.ContainsKey(_id))
        {
          AssetsManager.Instance.AssetsById.Remove(_id);
        }
        
        _id = value;
        
        if (AssetsManager.Instance.AssetsById.ContainsKey(_id))
        {
          AssetsManager.Instance.AssetsById[_id] = this;
        }
        else
        {
          AssetsManager.Instance.AssetsById.Add(_id, this);
        }
      }
    }
    
    /// <summary>
    /// The constructor does not put this random id into AssetsById; only assigning Id registers the
    /// object there.
    /// </summary>
    private Guid _id = Guid.NewGuid();
    
    public Asset()
    {
      AssetsManager.Instance.AssetsByIndex.Add(this);
      OnSelected = OnSelectedHandler;
      OnDeselected = OnDeselectedHandler;
    }
    
    public Events.NoParams OnSelected { get; set; }
    
    public Events.NoParams OnDeselected { get; set; }
    
    public XmlNode ToXMLNode(XmlDocument doc)
    {
      XmlNode node = doc.CreateNode(XmlNodeType.Element, "Asset", string.Empty);
      
      node.Attributes.Append(doc.CreateAttribute("id")).Value = this.Id.ToString();
      
      node.Attributes.Append(doc.CreateAttribute("name")).Value = this.Name;
      node.Attributes.Append(doc.CreateAttribute("type")).Value = this.Type.ToString();
      node.Attributes.Append(doc.CreateAttribute("category")).Value = this.Category;
      node.Attributes.Append(doc.CreateAttribute("quantity")).Value = this.Quantity.ToString();
      node.Attributes.Append(doc.CreateAttribute("hideFromEndUser")).Value = this.HideFromEndUser.ToString();
      node.Attributes.Append(doc.CreateAttribute("createMeshCollider")).Value = this.CreateMeshCollider.ToString();
      node.Attributes.Append(doc.CreateAttribute("icon")).Value = this.Icon;
      node.Attributes.Append(doc.CreateAttribute("snapping")).Value = this.Snapping.x.ToString();
      node.Attributes.Append(doc.CreateAttribute("showTileMarker")).Value = this.ShowTileMarker.ToString();
      node.Attributes.Append(doc.CreateAttribute("tag")).Value = this.Tag;

      // The prefab is stored by its object name and looked up again on load with GetPrefabByName;
      // a missing prefab is written as an empty name.
      if (Prefab != null)
        node.Attributes.Append(doc.CreateAttribute("prefab")).Value = Prefab.name;
      else
        node.Attributes.Append(doc.CreateAttribute("prefab")).Value = string.Empty;
        
      XmlNode dataNode = doc.CreateElement("SubAssets");
      node.AppendChild(dataNode);
      foreach (var asset in SubAssets)
      {
        dataNode.AppendChild(asset.ToXMLNode(doc));
      }
        
      return node;
    }
    
    public static Asset FromXML(XmlNode node)
    {
      Asset ret = null;
      // An id that cannot be parsed is logged together with the whole element, and the method
      // returns null instead of an asset.
      try
      {
        ret = GetAssetFromId(new Guid(node.Attributes["id"].Value));
      }
      catch
      {
        Debug.LogError("GUID format exception: " + node.Attributes["id"].Value + " --> " + node.OuterXml);
        return null;
      }
      
      // Attributes from name through prefab are read without checks. Snapping, showTileMarker and
      // tag are optional and keep the current values when they are absent.
      ret.Name = node.Attributes["name"].Value;
      ret.Type = (AssetType)Enum.Parse(typeof(AssetType), node.Attributes["type"].Value);
      ret.Category = node.Attributes["category"].Value;
      ret.Quantity = GarroTix.Core.DataHelper.ParseInt(node.Attributes["quantity"].Value);

      ret.HideFromEndUser = bool.Parse(node.Attributes["hideFromEndUser"].Value);
      ret.CreateMeshCollider = bool.Parse(node.Attributes["createMeshCollider"].Value);
      ret.Icon = node.Attributes["icon"].Value;
      ret.Prefab = AssetsManager.Instance.GetPrefabByName(node.Attributes["prefab"].Value);
      
      if (node.Attributes["snapping"] != null)
        ret.Snapping.y = ret.Snapping.x = GarroTix.Core.DataHelper.ParseFloat(node.Attributes["snapping"].Value);
        
      if (node.Attributes["showTileMarker"] != null)
        ret.ShowTileMarker = bool.Parse(node.Attributes["showTileMarker"].Value);
        
      // Without a tag attribute, a Markup asset gets Obstruction when its category is Obstruction
      // and Markup otherwise; other types keep their existing Tag.
      if (node.Attributes["tag"] != null)
        ret.Tag = node.Attributes["tag"].Value;
      else
      {
        switch (ret.Type)
        {
        case AssetType.Markup:
          if (ret.Category == "Obstruction")
            ret.Tag = "Obstruction";
          else 
            ret.Tag = "Markup";
          break;
        }
      }
        
      XmlNodeList dataNodes = node.SelectNodes("SubAssets/SceneAsset");
      
      ret.SubAssets = new SceneAsset[dataNodes.Count];
      for (int i = 0; i < dataNodes.Count; i++)
        ret.SubAssets[i] = SceneAsset.FromXML(dataNodes[i]);
        
      return ret;
    }
    
    /// <summary>
    /// Returns the registered asset for the id, or creates one whose Id initializer registers it in
    /// AssetsById, so a second call with the same id returns the same object.
    /// </summary>
    public static Asset GetAssetFromId(Guid id)
    {
      if (AssetsManager.Instance.AssetsById.ContainsKey(id))
        return AssetsManager.Instance.AssetsById[id];

      return new Asset() { Id = id };
    }
  }
}
