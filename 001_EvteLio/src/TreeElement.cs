using System.Collections.Generic;

/// <summary>
/// One entry of a tree list: a folder holding other entries, or an object. Clicking it tells the
/// Clicked listeners.
/// </summary>
public class TreeElement
{
	private readonly List<TreeElement> children = new List<TreeElement>();

	public TreeElement(string name, TreeElementType type)
	{
		Name = name;
		Type = type;
	}

	public event TreeElementClickedDelegate Clicked;

	public string Name { get; set; }

	public TreeElementType Type { get; private set; }

	public TreeElement Parent { get; private set; }

	/// <summary>
	/// Any data the list keeps with the entry.
	/// </summary>
	public object Data { get; set; }

	public List<TreeElement> Children
	{
		get { return children; }
	}

	public void AddChild(TreeElement child)
	{
		child.Parent = this;
		children.Add(child);
	}

	public void Click()
	{
		if (Clicked != null)
			Clicked(this);
	}
}
