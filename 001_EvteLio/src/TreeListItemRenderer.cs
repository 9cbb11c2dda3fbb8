/*
 * Draws one tree row and forwards its clicks to the TreeListItem it shows.
 * TreeListItem.Instantiate sends TreeListItemUpdate right after creating the object, before Start
 * runs. So Label, hasChildren and indent are already set when Start finds the Label, FoldoutButton
 * and Background children and offsets them.
 */
using UnityEngine;
using EvteLio.TXEditor.GUI;

public class TreeListItemRenderer : MonoBehaviour
{
	public string Label = string.Empty;
	private bool hasChildren = true;
	public string OnClickFunction = "OnItemClicked";
	public float LeftMargin;
	public GameObject OnClickTarget;
	
	void Start()
	{
	  label = EvteLio.Helpers.TransformHelper.FindChildRecursively(this.transform, "Label").GetComponent<UILabel>();
	  label.text = Label;
	  label.transform.localPosition += new Vector3(LeftMargin, 0, 0);
	  foldoutButton = EvteLio.Helpers.TransformHelper.FindChildRecursively(this.transform, "FoldoutButton").GetComponent<UISprite>();
	  foldoutButton.transform.localPosition += new Vector3(LeftMargin, 0, 0);
	  
	  // Rows without children get a fold button that is neither visible nor clickable.
	  if (!hasChildren)
	  {
	  	foldoutButton.collider.enabled = false;
	    foldoutButton.enabled = false;
	  }


      back = EvteLio.Helpers.TransformHelper.FindChildRecursively(this.transform, "Background").GetComponent<UISlicedSprite>();
      back.enabled = false;
      
      Vector3 labelPos = label.transform.localPosition;
      labelPos.x += indent;
      label.transform.localPosition = labelPos;
      
  	  Vector3 foldout = foldoutButton.transform.localPosition;
	  foldout.x += indent;
	  foldoutButton.transform.localPosition = foldout;
	  
	}
    
    public bool FoldedOut
    {
      get { return _foldedOut; }
      set 
      {
        if (value == _foldedOut)
          return;
           
        _foldedOut = value;
        if (_foldedOut)
        {
          // The fold button is turned by -90 degrees around the z axis while unfolded.
          foldoutButton.transform.localRotation = Quaternion.Euler(0, 0, -90);
        }
        else
        {
          foldoutButton.transform.localRotation = Quaternion.Euler(0, 0, 0);
        }
      }
    }
    
    public void FoldoutClick()
    {
      FoldedOut = !FoldedOut;
      // Unfolding here sets Folded to false on the item, which instantiates its children.
      source.Folded = ! FoldedOut;
    }
    
    public void OnBackClicked()
    {
      // TreeListItem.Select sends OnSelectChanged back to this object, which shows the background.
      source.Select(true);
    }
    
    public void OnSelectChanged(bool selected)
    {
      Selected = selected;
    }
    
    public bool Selected
    {
      get { return _selected; }
      set 
      {
        _selected = value;
        back.enabled = _selected;
		// While selected, the background is visible but its collider is off, so clicking it again
		// does nothing.
		back.collider.enabled = ! _selected;
      }
    }
	public void TreeListItemUpdate(TreeListItem sender)
	{
	  
	  Label = sender.Text;
	  hasChildren = sender.HasChildren;
	  source = sender;
	  indent = sender.ChildIndentation;
	}
	
	TreeListItem source;
    UISprite foldoutButton;
    UISlicedSprite back;
    UILabel label;
    private bool _foldedOut = false;
    private bool _selected = false;
    private float indent;
}
