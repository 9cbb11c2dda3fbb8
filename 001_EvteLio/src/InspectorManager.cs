/*
 * Rebuilds an inspector panel whenever the selection changes. The panel is emptied, then filled
 * with a SceneAssetEditor for the selected SceneAsset. After it comes one editor per
 * IEditableComponent found under the asset's container. Each editor is linked to the one above
 * through UITransformLink.Source, so they stack in order.
 */
using UnityEngine;
using EvteLio.TXEditor;
using EvteLio.Helpers;

public class InspectorManager : MonoBehaviour
{
  public GameObject SceneAssetInfoEditorPrefab;

  private UITransformLink content;
  
  private SceneAsset currentAsset;
  
  void Start()
  {
    SelectionManager.Instance.OnSelectionChanged += OnSelectionChange;
    
    // Start needs a descendant named Content that carries a UITransformLink; all editors are added
    // as its children.
    content = TransformHelper.FindChildRecursively(transform, "Content").GetComponent<UITransformLink>();
  }
  
  void OnSelectionChange()
  {
    SceneAsset obj = SelectionManager.Instance.GetSelectedSceneAsset();
    SetObjectToInspect(obj);
  }
  
  private void SetObjectToInspect(SceneAsset sceneAsset)
  {
    ClearInspector();
    
    currentAsset = sceneAsset;
    if (currentAsset == null)
      return;
      
    {
      SceneAssetEditor assetEditor = NGUITools.AddChild(content.gameObject, SceneAssetInfoEditorPrefab).GetComponent<SceneAssetEditor>();
      assetEditor.SceneAsset = currentAsset;
      assetEditor.Init();
      
      UITransform last = assetEditor.GetComponent<UITransform>();
      
      if (currentAsset.GetContainer() != null)
      {
        var components = currentAsset.GetContainer().GetComponentsInChildren<SceneComponent>();
        foreach (SceneComponent component in components)
        {
          if (component is IEditableComponent)
          {
            var prefab = ((component as IEditableComponent).GetEditorPrefab());
            // A component whose editor prefab is null gets no editor, and the link chain continues
            // from the previous editor.
            if (prefab == null)
              continue;
              
            ComponentEditorBase editor = NGUITools.AddChild(content.gameObject, (component as IEditableComponent).GetEditorPrefab()).GetComponent<ComponentEditorBase>();
            UITransformLink link = editor.GetComponent<UITransformLink>();
            link.Source = last;
            last = editor.GetComponent<UITransform>();
            
            editor.SceneComponent = component as IEditableComponent;
          }
        }
      }
      
      
    }    
  }
  
  public void ClearInspector()
  {    
    var i = content.transform.childCount;
    
    // Children are destroyed immediately and from the last index down, so each remaining index
    // still points at a live child.
    while (i > 0)
    {
      --i;
      DestroyImmediate(content.transform.GetChild(i).gameObject);
    }
  }
}
