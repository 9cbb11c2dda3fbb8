/*
 * Holds inspector-assigned GUI prefabs behind a static Instance, which is set in Awake and cleared
 * in OnDestroy; TreeListItem's constructor reads TreeItemPrefab through it.
 */
using UnityEngine;

public class GUIPrefabs : MonoBehaviour 
{

	public GameObject RenameComponentPrefab;

	public GameObject InfoDialogPrefab;
	
	public static GUIPrefabs Instance { get; private set; }
	
	public GameObject LabelPartButtonPrefab;

	public GameObject TreeItemPrefab;
	
	public GameObject VariableSelectorDialogPrefab;
	
	public GameObject ExpressionEditorDialogPrefab;
	
	public GameObject SpaceMarineSquadSetupPrefab;
	
	public GameObject SpaceMarineUnitSelectorPrefab;
	
	public GameObject TextListItem;

	void Awake()
	{
	  Instance = this;
	}


  protected void OnDestroy() {
    Instance = null;
  }
}
