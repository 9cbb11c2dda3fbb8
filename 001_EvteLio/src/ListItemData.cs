/// <summary>
/// One entry of an editor popup list: its id, the text shown and whether its icon is shown.
/// </summary>
public class ListItemData
{
    public string Id;
    public string Text;
    public bool showIcon;

    public ListItemData(string id, string text)
    {
        Id = id;
        Text = text;
    }
}
