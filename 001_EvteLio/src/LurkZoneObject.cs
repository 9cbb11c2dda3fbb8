/*
 * Builds and refreshes the scene view of one lurk place: an entry object, a radar blip, a circle
 * sized from LurkPlace.MustLurkMarineRange, and world-space status icons. UpdateInfo is the main
 * entry. It computes the position and rotation, lazily creates the blip, entry object and circle,
 * and rebuilds the icons from scratch. It then shows or hides each part according to the place's
 * state, the game type and the current player. Selection calls are forwarded to the entry object's
 * GenestealerEntry and do nothing until UpdateInfo has created it.
 */
using System;
using System.Collections.Generic;
using EvteLio.SpaceHulk.GUI;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;
using UnityEngine;
using Vectrosity;

/// <summary>
/// Lurk zone object.
/// </summary>
public class LurkZoneObject : MonoBehaviour
{
	private static readonly float angle = 0;
	/// <summary>
	/// The radar blip.
	/// </summary>
	public GameObject radarBlip;

	[SerializeField] private Transform indicatorPosition;

	private VectorLine entryBlockedIndicator;

	private GameObject entryObject;
	private GameObject myBlip;
	private GenestealerEntry entryComponent;
	private readonly List<GUIFromWorldspace> guiItems = new List<GUIFromWorldspace>();

	private void Start()
	{
	}

	#region Blip

	private void InstantiateMyBlip()
	{
		// Created only once, then parked inactive at ViewManager.FarPosition until UpdateInfo
		// shows it.
		if (myBlip != null)
		{
			return;
		}

		myBlip = Instantiate(radarBlip) as GameObject;
		myBlip.transform.parent = transform;
		myBlip.transform.localPosition = ViewManager.FarPosition;
		myBlip.transform.localRotation = Quaternion.identity;
		myBlip.SetActive(false);
	}

	#endregion

	#region Selection

	/// <summary>
	/// Selects for place.
	/// </summary>
	public void SelectForPlace()
	{
		if (entryComponent == null)
		{
			return;
		}

		entryComponent.SelectPlace();
	}

	/// <summary>
	/// Deselects for place.
	/// </summary>
	public void DeselectForPlace()
	{
		if (entryComponent == null)
		{
			return;
		}

		entryComponent.DeselectPlace();
	}

	private void SetEntryVisibility(bool show)
	{
		if (entryComponent == null)
		{
			return;
		}

		// Only writes enabled when it differs from show.
		if (entryComponent.enabled && show)
		{
			return;
		}

		if (!entryComponent.enabled && !show)
		{
			return;
		}

		entryComponent.enabled = show;
	}
	#endregion

	/// <summary>
	/// Updates the info.
	/// </summary>
	/// <param name="place">Place.</param>
	public void UpdateInfo(LurkPlace place)
	{
		Quaternion rotation = Quaternion.identity;
		// A place without a direction uses its raw rotation angle. Otherwise the direction is
		// converted to a y rotation.
		if (place.Entity.Direction == UnitDirections.None)
		{
			rotation = Quaternion.Euler(0, place.Entity.Rotation + angle, 0);
		}
		else
		{
			rotation = Quaternion.Euler(0, SceneComponent.DirectionToRotation(place.Entity.Direction), 0);
		}

		Vector3 position = GetLurkzonePosition(place);
		indicatorPosition.position = position;

		// Icons are rebuilt from scratch on every call, so repeated updates don't stack them.
		ClearStatusIcons();

		InstantiateMyBlip();
		InstantiateEntryObject(place, position, rotation);

		// The blip and circle show only when lurking isn't globally enabled, the entity is enabled
		// and the place has been discovered.
		bool showEntry = !SHModel.Instance.GenestealerData.EnabledLurking && place.Entity.Enabled && place.Discovered;

		int blipsCount = place.Units.Count;
		if (showEntry && blipsCount > 0)
		{
			Player player = SHTurnController.Instance.GetCurrentPlayer();
			myBlip.SetActive(true);
			myBlip.transform.position = position;
			myBlip.transform.rotation = rotation;
			myBlip.transform.localScale.Set(blipsCount, blipsCount, blipsCount);

			// Blip-count icons appear only for a human Faction2 player, and only in a P2P game or
			// when that player belongs to this client. In P2P games they are flagged
			// ShowOnlyIfKeyPressed.
			if (player.Faction == UnitFaction.Faction2 && player.Controller == UnitControllerType.Player)
			{
				if (SHModel.Instance.CurrentGameType == GameType.P2P || player.BelongsToMe())
				{
					bool showOnlyIfKeyPressed = SHModel.Instance.CurrentGameType == GameType.P2P;

					// Counts 1 to 3 each get their own icon, while 4 or more share the
					// contains3plus icon.
					if (blipsCount == 1)
					{
						AddStatusIcon("contains1").ShowOnlyIfKeyPressed = showOnlyIfKeyPressed;
					}
					else if (blipsCount == 2)
					{
						AddStatusIcon("contains2").ShowOnlyIfKeyPressed = showOnlyIfKeyPressed;
					}
					else if (blipsCount == 3)
					{
						AddStatusIcon("contains3").ShowOnlyIfKeyPressed = showOnlyIfKeyPressed;
					}
					else
					{
						AddStatusIcon("contains3plus").ShowOnlyIfKeyPressed = showOnlyIfKeyPressed;
					}
				}
			}
		}
		else if (myBlip != null && myBlip.activeSelf)
		{
			myBlip.SetActive(false);
		}

		if (entryBlockedIndicator != null)
		{
			entryBlockedIndicator.active = showEntry;
		}

		if (showEntry)
		{
			bool marinesNear = place.HasMarinesNear();
			if (entryBlockedIndicator != null)
			{
				// Green when marines are near, in which case a JammedIndicator icon is also added;
				// red otherwise.
				entryBlockedIndicator.SetColor(marinesNear ? Color.green : Color.red);
			}

			if (marinesNear)
			{
				AddStatusIcon("JammedIndicator");
			}
		}

		RearangeStatusIcons();

		entryComponent.SetEnabled(place.Entity.Enabled);

        // In Single games an undiscovered entry stays hidden, and every other case shows it.
        if (SHModel.Instance.CurrentGameType == GameType.Single && !place.Discovered)
        {
            if(entryObject.activeSelf)
            {
                entryObject.SetActive(false);
            }
        }
        else
        {
			if(!entryObject.activeSelf)
			{
				entryObject.SetActive(true);
			}
        }
    }

	public static Vector3 GetLurkzonePosition(LurkPlace place)
	{
		// In Endless mode the position is two units back from the tile, against the entity's
		// facing. Otherwise the entity's own LurkOffset is added.
		if (SHModel.Instance.CurrentGameMode == GameMode.Endless)
		{
			Quaternion rotation = Quaternion.Euler(0, SceneComponent.DirectionToRotation(place.Entity.Direction), 0);
			Vector3 offset = -2 * Vector3.forward;
			return SHModel.Instance.GetTile(place.Entity.TileId).View.GetObjectPosition() + rotation * offset;
		}
		return SHModel.Instance.GetTile(place.Entity.TileId).View.GetObjectPosition() + Quaternion.Euler(0, angle, 0) * place.Entity.LurkOffset;
	}

	private void InstantiateEntryObject(LurkPlace place, Vector3 position, Quaternion rotation)
	{
		if (entryObject == null)
		{
			entryObject = Instantiate(ViewManager.Instance.entryObjectPrefab) as GameObject;
			entryObject.transform.position = position;
			entryObject.transform.rotation = rotation;
			entryObject.name = "lurk_" + place.EntryPoint.Id;
			entryComponent =  entryObject.GetComponent<GenestealerEntry>();
		}
		// The circle needs a main camera. If Draw3D throws, the line is dropped and the next
		// UpdateInfo tries to build it again.
		if (entryBlockedIndicator == null && Camera.main != null)
		{
			entryBlockedIndicator = new VectorLine("BlockCircle", new Vector3[257], ViewManager.Instance.lurkZoneBlockOutlineMat, ViewManager.Instance.lurkZoneOutlineWidth);
			// The radius is twice the marine range minus one, so a range of 3 gives 5.
			entryBlockedIndicator.MakeCircle(Vector3.zero, LurkPlace.MustLurkMarineRange * 2 - 1);
			entryBlockedIndicator.vectorObject.transform.parent = transform;
			entryBlockedIndicator.vectorObject.transform.localPosition = Vector3.zero;
			entryBlockedIndicator.vectorObject.transform.localScale = Vector3.one;
			entryBlockedIndicator.vectorObject.transform.rotation = Quaternion.AngleAxis(90f, Vector3.left);
			entryBlockedIndicator.active = true;
			entryBlockedIndicator.textureScale = 1.0f;
			entryBlockedIndicator.vectorObject.renderer.castShadows = false;
			entryBlockedIndicator.layer = LayerMask.NameToLayer("overviewCamOnly");
			entryBlockedIndicator.AddNormals();
			try
			{
				entryBlockedIndicator.Draw3D();
			}
			catch (Exception ex)
			{
				Debug.LW("Exception: " + ex);
				entryBlockedIndicator = null;
			}
		}
	}

	private void ClearStatusIcons()
	{
		foreach (GUIFromWorldspace item in guiItems)
		{
			item.Remove();
		}
		guiItems.Clear();
	}

	private GUIFromWorldspace AddStatusIcon(string iconName)
	{
		GUIFromWorldspace statusIcon = GUIFromWorldspace.InstatiateSelf(indicatorPosition);
		statusIcon.sprite.pivot = UIWidget.Pivot.Bottom;
		statusIcon.Sprite = iconName;
		statusIcon.sprite.color = Color.yellow;
		statusIcon.sprite.width = 50;
		statusIcon.sprite.height = 50;
		statusIcon.sprite.transform.localPosition = Vector3.zero;

		statusIcon.label.pivot = UIWidget.Pivot.Top;
		statusIcon.label.text = "Blocked";
		statusIcon.label.transform.localPosition = Vector3.zero;

		guiItems.Add(statusIcon);
		return statusIcon;
	}

	private void RearangeStatusIcons()
	{
		// The start is shifted left by half of each icon's x scale minus the margin, then by one
		// more margin. With two icons of x scale 10 this gives -8, and the second loop places them
		// at -8 and 4.
		float xOffset = 0;
		const float margin = 2;

		foreach (GUIFromWorldspace item in guiItems)
		{
			xOffset -= (item.sprite.transform.localScale.x / 2.0f) - margin;//odecist pulku aktualni ikonky
		}

		xOffset -= margin;

		Vector3 offset = new Vector3(xOffset, -18, 0);
		foreach (GUIFromWorldspace item in guiItems)
		{
			item.Offset = offset;
			offset.x += item.sprite.transform.localScale.x + margin;
		}
	}
}
