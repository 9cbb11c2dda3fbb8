/*
 * Fills a popup list with the AssetType names on Awake and maps the chosen name back to its
 * integer value.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using EvteLio.TXEditor;

public class TypeSelectorList : MonoBehaviour
{
  void Awake()
  {
    popup = GetComponent<UIPopupList>();
    
    var names = Enum.GetNames( typeof( AssetType ) );
    var values = Enum.GetValues( typeof( AssetType ) );
  
    List<string> items = new List<string>();
  
    for ( var i = 0; i < names.Length; i++ )
    {
      var v = (int)values.GetValue( i );
      var n = names[i];
      items.Add( n );
      
      // Enum.GetNames and Enum.GetValues return the same order, so index i pairs each name with
      // its value.
      reverseNames[n] = v;
    }
    
    popup.items = items;
  }
  
  public int GetCurrentKey()
  {
    int ret;
    
    if (reverseNames.TryGetValue(popup.value, out ret))
      return ret;
      
    Debug.LogError("Type key not found for value: " + popup.value);
    // An unknown popup value is logged and answered with 0.
    return 0;
  }
    
  private UIPopupList popup;
  private Dictionary<string, int> reverseNames = new Dictionary<string, int>();
}
