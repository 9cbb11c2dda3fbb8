/*
 * Models one node of a foldable tree list and lays out its on-screen rows, each shown item being a
 * GameObject made from a prefab by Instantiate. Unfolding instantiates each child under the item's
 * parent transform and stacks the children downward; folding destroys the descendants' renderers.
 * Height is the item's own row plus the heights of its unfolded descendants. AddChild hooks each
 * child's OnAfterRedraw to the parent's Redraw, so a change anywhere re-lays out every ancestor up
 * to the root. The renderer object receives the item's data through a TreeListItemUpdate message.
 */
using UnityEngine;
using System.Collections.Generic;

namespace EvteLio.TXEditor.GUI
{
public class TreeListItem
{
  public delegate void TreeListItemEvent (TreeListItem sender);
  
  public TreeListItemEvent OnBeforeFoldOut = (TreeListItem a) => {};
  public TreeListItemEvent OnAfterFoldOut = (TreeListItem a) => {};
  public TreeListItemEvent OnAfterFoldIn = (TreeListItem a) => {};
  public TreeListItemEvent OnBeforeRedraw = (TreeListItem a) => {};
  public TreeListItemEvent OnAfterRedraw = (TreeListItem a) => {};
  public TreeListItemEvent OnSelected = (TreeListItem a) => {};

  public float ChildIndentation = 0;
  public object Source;
  
  public TreeListItem()
  {
    // Requires GUIPrefabs.Instance to be set, which happens in that component's Awake.
    _prefab = GUIPrefabs.Instance.TreeItemPrefab;
  }
  
	public float Height {
		get { return _height; }
	}
		
	public float ItemHeight
	{
		get 
		{
		  // -1 marks an unmeasured height. Before a renderer exists, 21 is returned without being
		  // cached, so a later call measures the real bounds.
		  if (_itemHeight > -1)
		    return _itemHeight;
		  
		  if (Renderer != null)
		  {
		    _itemHeight = NGUIMath.CalculateRelativeWidgetBounds(Renderer.transform).size.y;
		    return _itemHeight;
		  }
		  else
		  {
		    Debug.LogWarning("Item height requested before instatiation! Height set to 21;");
		    return 21;
		  }
		}
	}
	
  private float _height = -1;
  private float _itemHeight = -1;
  private bool _folded = true;
  private string _path = string.Empty;
  
	public bool Folded
	{
		get { return _folded; }
		set 
		{
		  _folded = value;
		  
		  if (!_folded) // Opening, instantiate all children
		  {
		    OnBeforeFoldOut(this);
		    // With a row 21 high and two children 21 high each, starting at y 0, the children land
		    // at y -21 and -42 and the height becomes 63.
		    float total = ItemHeight;
		    Vector3 prevPos = Renderer.transform.localPosition;
		    prevPos.y -= total;
		    prevPos.x += ChildIndentation;
		    
		    for (int i = 0; i < Children.Count; ++i)
		    {
		      TreeListItem child = Children[i];
		  	  child.Instantiate(Renderer.transform.parent);
			    child.Renderer.transform.localPosition = prevPos;
		  	  total += child.Height;
		  	  prevPos.y -= child.Height;
		  	  
		  	  child.OnAfterRedraw += onChildRedrawn;
		    }
		    
		    _height = total;
		    OnAfterRedraw(this);
		  }
		  else // Closing, destroy all children
		  {
		    for (int i = 0; i < Children.Count; ++i)
		    {
		      TreeListItem child = Children[i];
		      child.destroyRenderer();
		    }
		    
		    _height = ItemHeight;
		    OnAfterRedraw(this);
		  }
		}
	}
	
	public string Path
	{
	  get { return _path; }
	  private set { _path = value; }
	}
	
	public void destroyRenderer()
	{
	  for (int c = 0; c < Children.Count; c++)
	  {
	    var child = Children[c];
	    child.destroyRenderer();
	  }
	  
	  	if (Renderer != null)
		    Object.Destroy(Renderer);
	  
	  // Resetting to folded means the next unfold rebuilds these renderers.
	  _folded = true;
	}

    public List<TreeListItem> Children
    {
        get { return _children; }
    }
	
	public void RemoveChildren()
    {
       _children = new List<TreeListItem>();
    }
	
	public TreeListItem AddChild(string text)
	{
	  TreeListItem ret = new TreeListItem();
	  ret.Text = text;
	  
	  // Path is the dotted chain of ancestor texts without the item's own text: under root A,
	  // child B gets A, and B's child gets A.B.
	  if (Path != string.Empty)
	    ret.Path = Path + "." + Text;
	  else
	    ret.Path = Text;
	    
	  _children.Add(ret);
	  ret.OnAfterRedraw += onChildRedrawn;
	  
	  ret.ChildIndentation = ChildIndentation + 12;
	  
	  return ret;
	}
	
	public GameObject Instantiate(Transform parent)
	{
      if (Prefab != null)
      {
		  Renderer = Object.Instantiate(Prefab) as GameObject;
		}
		else
		{
		  // Without a prefab, an empty object named root is used and the row height is zero, so
		  // only the children take space.
		  Renderer = new GameObject("root");
		  _itemHeight = 0;
		}
		
		Renderer.transform.parent = parent;
		Renderer.transform.localScale = Vector3.one;
	    
	    // The renderer receives the item's data before its bounds are measured into Height.
	    Renderer.SendMessage("TreeListItemUpdate", this, SendMessageOptions.DontRequireReceiver);
	    
	    _height = NGUIMath.CalculateRelativeWidgetBounds(Renderer.transform).size.y;
	    
	    Renderer.name = Text;
	    return Renderer;
	}
	
  public void Redraw()
  {
    OnBeforeRedraw(this);
    SetPosition(Renderer.transform.localPosition);
	  Renderer.SendMessage("TreeListItemUpdate", this, SendMessageOptions.DontRequireReceiver);
    OnAfterRedraw(this);
  }
	
	public void SetPosition(Vector3 pos)
	{
	  float total = ItemHeight;
	  Renderer.transform.localPosition = pos;
	  pos.y -= total;
	 	    
	  // Folded children are skipped, so only visible rows add to the height.
	  if (!_folded) // Opened
	  {
	    for (int i = 0; i < Children.Count; ++i)
	    {
	      TreeListItem child = Children[i];
	      child.SetPosition(pos);
	  	  total += child.Height;
	  	  pos.y -= child.Height;
	    }
	  }
	  
	  _height = total;
	}
	
	public bool HasChildren
	{
		get 
		{
			// The flag lets an item report children before any have been added.
			if (Children.Count > 0)
				return true;
		
			return _hasChildren; 
		}
		set { _hasChildren = value; }
	}
	
	public string Text
	{
		get;
		set;
	}
	
	public GameObject Prefab
	{
		get { return _prefab; }
		set { _prefab = value; }
	}
	
	public void Select(bool selected)
	{
	  if (selected)
	  {
	    OnSelected(this);
	  }
	  
	  Renderer.SendMessage("OnSelectChanged", selected, SendMessageOptions.DontRequireReceiver);
	}
    private List<TreeListItem> _children = new List<TreeListItem>();
    bool _hasChildren = false;
    GameObject _prefab;
    public GameObject Renderer { get; private set; }
	public GameObject OnClickTarget;
	public GameObject OnClickFunction;
	
  private void onChildRedrawn(TreeListItem sender)
  {
    Redraw();
  }
}
}
