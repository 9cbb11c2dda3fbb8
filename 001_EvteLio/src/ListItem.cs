using UnityEngine;

/// <summary>
/// One row of an editor popup list. A click calls onSelected with the row as sender, so the
/// receiver reads the entry from data.
/// </summary>
public class ListItem : MonoBehaviour
{
    [SerializeField]
    private UILabel label;

    [SerializeField]
    private UISprite icon;

    public ListItemData data;

    public ForwardEvent onSelected = new ForwardEvent();

    public void SetData(ListItemData itemData)
    {
        data = itemData;
        Refresh();
    }

    public void Refresh()
    {
        if (label != null)
        {
            label.text = data.Text;
        }
        if (icon != null)
        {
            icon.enabled = data.showIcon;
        }
    }

    private void OnClick()
    {
        onSelected.Execute(this);
        Refresh();
    }
}
