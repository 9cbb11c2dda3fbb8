/*
 * Exposes the popup list prefab through a static Instance, which is set in Awake and cleared on
 * destroy.
 */
using UnityEngine;

public class UIFrameworkPrefabs : MonoBehaviour 
{
  public GameObject PopUpListPrefab;

  public static UIFrameworkPrefabs Instance { get; private set; }
  
  void Awake()
  {
    Instance = this;
  }

  protected void OnDestroy()
  {
    Instance = null;
  }
}
