/// <summary>
/// One entry of a tree list: a folder or an object. Clicking it tells the Clicked listeners.
/// </summary>
public class TreeElement
{
	public TreeElement(string name, TreeElementType type)
	{
		Name = name;
		Type = type;
	}

	public event TreeElementClickedDelegate Clicked;

	public string Name { get; set; }

	public TreeElementType Type { get; private set; }

	public void Click()
	{
		if (Clicked != null)
			Clicked(this);
	}
}
