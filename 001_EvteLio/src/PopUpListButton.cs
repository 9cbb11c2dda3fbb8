using System.Collections.Generic;
using EvteLio.Helpers;
using UnityEngine;

/// <summary>
/// Editor button that opens a list of entries below itself. Opening calls onOpened with the
/// button as sender (the receiver may update the entries first), then one ListItem per entry is
/// created; picking one calls onItemSelected with the ListItem and closes the list.
/// </summary>
public class PopUpListButton : MonoBehaviour
{
    [SerializeField]
    private GameObject listContainer;

    [SerializeField]
    private ListItem listItemPrefab;

    [SerializeField]
    private float itemHeight = 20f;

    [SerializeField]
    private ForwardEvent onOpened = new ForwardEvent();

    [SerializeField]
    private ForwardEvent onItemSelected = new ForwardEvent();

    private readonly List<ListItemData> items = new List<ListItemData>();

    public List<ListItemData> Items
    {
        get { return items; }
    }

    public bool IsOpen
    {
        get { return listContainer.activeSelf; }
    }

    private void OnClick()
    {
        if (IsOpen)
        {
            Close();
        }
        else
        {
            Open();
        }
    }

    public void Open()
    {
        onOpened.Execute(this);
        TransformHelper.DestroyAllChildren(listContainer.transform);
        for (int i = 0; i < items.Count; i++)
        {
            ListItem item = NGUITools.AddChild(listContainer, listItemPrefab.gameObject).GetComponent<ListItem>();
            item.SetData(items[i]);
            item.onSelected.Target = gameObject;
            item.onSelected.FunctionName = "OnListItemSelected";
            item.transform.localPosition = new Vector3(0f, -itemHeight * (i + 1), 0f);
        }
        listContainer.SetActive(true);
    }

    public void Close()
    {
        listContainer.SetActive(false);
    }

    private void OnListItemSelected(ListItem item)
    {
        onItemSelected.Execute(item);
        Close();
    }
}
