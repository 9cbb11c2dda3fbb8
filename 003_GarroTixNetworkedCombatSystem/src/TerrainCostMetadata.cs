/*
 * Tile metadata holding an extra action-point cost, with an inspector text field to edit it and
 * XML round-tripping through the AP attribute.
 */
using System;
using System.Xml;
using UnityEngine;
using GarroTix.Core;

namespace GarroTix.NetworkedCombatSystem{


  [Serializable]
  public class TerrainCostMetadata : BaseTileMetadata{

    private int extraAP;

    private string apValue;

    public TerrainCostMetadata(){
      // This goes through the property so that apValue also starts as the text 1, which gives the
      // inspector field its initial value.
      ExtraAP=1;
    }

    public int ExtraAP{
      get{
        return this.extraAP;
      }
      set{
        extraAP=value;
        apValue=value.ToString(System.Globalization.CultureInfo.InvariantCulture);
      }
    }


    public override string Code{
      get{
        // The code embeds the cost; for example, ExtraAP 3 yields Ter_3.
        return "Ter_"+this.ExtraAP.ToString(System.Globalization.CultureInfo.InvariantCulture);
      }
    }

    public override string HumanName{
      get{
        return "Terrain cost";
      }
    }

    public override string Group{
      get{
        return "Map";
      }
    }

    public override bool InspectorGUI(){
      bool changed=false;
      int oldExtraAP=this.extraAP;

      GUILayout.BeginHorizontal();
      GUILayout.Label("Extra AP: ");
      apValue=GUILayout.TextField(this.apValue);
      // The field is written directly rather than through ExtraAP, so apValue keeps the user's raw
      // text instead of being reformatted on each GUI pass.
      this.extraAP=BaseTileMetadata.SafeInt(apValue);
      
      GUILayout.EndHorizontal();
      
      changed=(oldExtraAP!=this.extraAP);

      return changed;
      
    }

    public override void FromXml(XmlNode node){
      base.FromXml(node);
      this.ExtraAP=XmlHelper.GetAttribute<int>(node,"AP");
    }

    public override XmlNode ToXml(XmlDocument doc){
      XmlNode node=base.ToXml(doc);
      XmlHelper.SetAttribute(node,"AP",this.ExtraAP);
      return node;
    }
  }
}
