using System.Collections.Generic;
using EvteLio.TXEditor;
using UnityEngine;

/// <summary>
/// EDIT MODE - SELECTION MANAGER
/// The manager assures that everything gets properly selected in the editor and also contains all information about the current
/// selection. Without it the other aspects of the editor would not be possible or very troublesome to implement.
/// </summary>
public class SelectionManager : MonoBehaviour
{
    public static SelectionManager Instance { get; private set; }

    public bool HasChanged { get; private set; }

    /// <summary>
    /// Called whenever our current selection has changed (either new selection, or deleted/hid something that...)
    /// </summary>
    public EvteLio.TXEditor.Events.NoParams OnSelectionChanged = new EvteLio.TXEditor.Events.NoParams(() => { });

    /// <summary>
    /// Actual selection markers placement
    /// </summary>
    public GameObject SelectionContainer;

    /// <summary>
    /// Gameobject to visualise the current grid tile under the mouse position
    /// </summary>
    public GameObject TileMarker;
    
    private List<SceneAsset> selectedSceneAssets = new List<SceneAsset>();

    /// <summary>
    /// Instance is overwritten on every Awake, so the most recently awakened manager wins.
    /// </summary>
    private void Awake()
    {
        SelectionManager.Instance = this;
        this.HasChanged = false;
    }

    /// <summary>
    /// Changes are batched, so OnSelectionChanged fires at most once per frame however many edits
    /// were made.
    /// </summary>
    void LateUpdate()
    {
        if (HasChanged)
        {
            HasChanged = false;
            OnSelectionChanged.Invoke();
        }
    }

    /// <summary>
    /// A null item clears the selection even when keeping current selections; an already selected
    /// item is not added again or re-notified.
    /// </summary>
    public void SelectSceneAsset(SceneAsset item, bool keepCurrentSelections)
    {
        if (!keepCurrentSelections || item == null) //if this is a new selection, or we're deselecting the item
            this.RemoveAllSceneAssetsFromSelection();

        if (item != null && !selectedSceneAssets.Contains(item)) //if we've selected something new
        {
            selectedSceneAssets.Add(item);            
            item.OnSelected.Invoke();
            this.HasChanged = true;
        }
    }

    public void SelectSceneAssets(SceneAsset[] items, bool keepCurrentSelections)
    {
        if (!keepCurrentSelections) //if this is a new selection, reset our current seletion
            this.RemoveAllSceneAssetsFromSelection();

        // Passing true keeps items already added in this loop.
        foreach (SceneAsset item in items)
            this.SelectSceneAsset(item, true);
    }

    /// <summary>
    /// Returns the most recently selected asset, or null when none is selected.
    /// </summary>
    public SceneAsset GetSelectedSceneAsset()
    {
        if (this.selectedSceneAssets.Count > 0)
            return this.selectedSceneAssets[this.selectedSceneAssets.Count - 1];
        return null;
    }

    public SceneAsset[] GetSelectedSceneAssets()
    {
        return this.selectedSceneAssets.ToArray();
    }

    public void RemoveSceneAssetFromSelection(SceneAsset sceneAsset)
    {
        if (this.selectedSceneAssets.Contains(sceneAsset))
        {
            sceneAsset.OnDeselected.Invoke();
            this.selectedSceneAssets.Remove(sceneAsset);
            this.HasChanged = true;
        }
    }

    public void RemoveSceneAssetsFromSelection(SceneAsset[] sceneAssets)
    {
        foreach (SceneAsset asset in sceneAssets)
            this.RemoveSceneAssetFromSelection(asset);
    }

    public void RemoveAllSceneAssetsFromSelection()
    {
        // Iterates over a copy, because removal alters the list during the loop.
        this.RemoveSceneAssetsFromSelection(this.GetSelectedSceneAssets());
    }

    public int SelectionCount
    {
        get
        {
            return this.selectedSceneAssets.Count;
        }
    }

    public bool IsSelected(SceneAsset sceneAsset)
    {
        return this.selectedSceneAssets.Contains(sceneAsset);
    }

    protected void OnDestroy()
    {
        SelectionManager.Instance = null;
    }
}
