/*
 * A base for editor panels that edit one scene component. Start finds the panel's child widgets,
 * shows or hides the component's link lines, subscribes to the component's OnChanged and then
 * calls the subclass's Init. Subclasses change currentState and call CommitChanges to push a
 * ComponentModified command. When the component reports a change, the state snapshot, the title
 * and the widgets are rebuilt.
 */
using System.Collections.Generic;

using UnityEngine;

using EvteLio.Helpers;
using EvteLio.TXEditor;
using EvteLio.TXEditor.Commands;
using static EvteLio.TXEditor.Events;

public abstract class ComponentEditorBase: MonoBehaviour
{
	/// <summary>
	/// Must be assigned before Start runs, because Start reads its ID, state and links with no null
	/// check.
	/// </summary>
	public IEditableComponent SceneComponent { get; set; }

	private UISprite openCloseArrow;
	private UITransform uiTransform;
	protected Transform compAssets;
	protected Transform content;
	private Transform horizontalLine;
	/// <summary>
	/// Snapshot from GetComponentState; subclasses edit it and then pass it to CommitChanges.
	/// </summary>
	protected Dictionary<string, object> currentState;
	
	private float height;

	public abstract void Init();

#region Base

	private void Start()
	{
		uiTransform = GetComponent<UITransform>();
		compAssets = TransformHelper.FindChildRecursively(this.transform, "Comp assets");
		openCloseArrow = TransformHelper.FindChildRecursively(compAssets, "OpenCloseBtn/Background").GetComponent<UISprite>();
		content = TransformHelper.FindChildRecursively(this.transform, "Content");
		horizontalLine = TransformHelper.FindChildRecursively(this.transform, "HorizontalLine");
		// Expanded panel height, taken from where the line sits in the prefab. With the line at y
		// = -120, height is 120.
		height = -horizontalLine.localPosition.y;

		Name = SceneComponent.ID;
		SceneComponent.OnChanged += OnSceneComponentChanged;
		currentState = SceneComponent.GetComponentState();

		// Link lines are drawn only for a component that has links; otherwise any lines already
		// shown are cleared.
		if (SceneComponent.Linked != null)
		{
			DrawLinkedComponents.Instance.ShowLinks(SceneComponent.Linked, this.SceneComponent as SceneComponent);
		}
		else
		{
			DrawLinkedComponents.Instance.HideLinks();
		}

		// Init runs last, so subclasses can rely on content, compAssets and currentState being
		// set.
		Init();
	}

	public void ToggleOpenClose()
	{
		// The open or closed state is read from whether the Content object is active, not stored
		// separately.
		bool opened = !NGUITools.GetActive(content.gameObject);
		NGUITools.SetActive(content.gameObject, opened);
			
		if (opened)
		{
			// Expanded: the line returns to -height and the panel grows to height + 2. Collapsed:
			// the line sits at -25 and the size is 27.
			openCloseArrow.transform.localRotation = Quaternion.Euler(0, 0, 270);
			horizontalLine.localPosition = new Vector3(285, -height, 0);
			uiTransform.SizeY = height + 2;
		}
		else
		{
			openCloseArrow.transform.localRotation = Quaternion.Euler(0, 0, 0);
			horizontalLine.localPosition = new Vector3(285, -25, 0);
			uiTransform.SizeY = 27;
		}
	}

	public string Name
	{
		get
		{
			return TransformHelper.FindChildRecursively(this.compAssets, "ComponentName").GetComponent<UILabel>().text;
		}
		set
		{
			TransformHelper.FindChildRecursively(this.compAssets, "ComponentName").GetComponent<UILabel>().text = value;
		}
	}

	/// <summary>
	/// Wraps currentState and the component in a command on the shared stack, labelled with
	/// cmdName.
	/// </summary>
	protected void CommitChanges(string cmdName)
	{
		ComponentModified command = new ComponentModified(currentState, SceneComponent);
		command.CommandName = cmdName;
		CommandStack.Instance.AddCommand(command);
	}

	/// <summary>
	/// Reloads currentState before calling Init, so the widgets show the component's new values.
	/// </summary>
	private void OnSceneComponentChanged()
	{
		currentState = SceneComponent.GetComponentState();
		Name = SceneComponent.ID;
		Init();
	}

	private void OnDestroy()
	{
		DrawLinkedComponents.Instance.HideLinks();
		// Unsubscribing keeps the component from calling back into a destroyed editor.
		SceneComponent.OnChanged -= OnSceneComponentChanged;

		AfterDestroy();
	}

	protected virtual void AfterDestroy()
	{
	}

	// COMPONENT MENU;
	public void OnComponentMenu(ListItem item)
	{
		// Only the rename item is handled; it opens the rename panel bound to this component.
		if (item.data.Id == "renameComponent")
		{
			TXPanel savePanel =
				TXPanel.OpenPanel(GUIPrefabs.Instance.RenameComponentPrefab, null);
			RenameComponent renameComp = savePanel.GetComponent<RenameComponent>();
			renameComp.ComponentEditor = SceneComponent;
		}

	}

#endregion
}
