/*
 * An editor panel for a deploy-zone component. Init reads the tile offsets and flags from
 * currentState, places a rotated marker under the component for each tile, and sets the four squad
 * checkboxes and the two one-only checkboxes. Button handlers flip a flag in currentState and
 * commit it as "Deploy Zone changed". The markers are destroyed along with the panel.
 */
using UnityEngine;

using System.Collections.Generic;

using GarroTix.Core;
using GarroTix.NetworkedCombatSystem;
using EvteLio.MissionControlSystem;

public class DeployZoneCompEditor : ComponentEditorBase
{
	public GameObject tileMarkerPrefab;
	public CheckboxButton[] squadToggles;
	public CheckboxButton oneUnitOnlyBtn;
	public CheckboxButton oneSquadOnlyBtn;

	/// <summary>
	/// Markers created by the last Init, in the same order as the ZoneTile array.
	/// </summary>
	GameObject[] tiles;
	private static Dictionary<string, int> alr;
	public override void Init()
	{
		SceneComponent comp = SceneComponent as SceneComponent;

		// UPDATE TILES;
		ZoneTile[] zoneTiles = (ZoneTile[])currentState["TileOffsets"];

		tiles = new GameObject[zoneTiles.Length];
		// dif shifts tiles onto a grid of 2-unit steps at odd coordinates. For position x = 5.3:
		// 5.3/2 = 2.65, floored to 2, times 2 gives 4, minus 5.3 gives -1.3, plus 1 gives -0.3. An
		// offset of 0 therefore lands 0.3 below the component's x.
		Vector3 dif = comp.transform.position / 2f;
		dif.x = Mathf.Floor(dif.x);
		dif.z = Mathf.Floor(dif.z);
		dif = dif * 2f - comp.transform.position;
		dif += Vector3.one;
		dif.y = 0f;
		for (int cw = 0; cw < zoneTiles.Length; cw++)
		{
			tiles[cw] = NGUITools.AddChild(comp.gameObject, tileMarkerPrefab);
			// Each tile offset is doubled, matching the 2-unit grid.
			tiles[cw].transform.localPosition = (Vector3)zoneTiles[cw].Offset3 * 2f + dif;
			tiles[cw].transform.localScale = new Vector3(4f, 4f, 1f);
			float num = 0f;
			// North, and any direction not listed, keeps 0 degrees. The final yaw adds 180, and X
			// = 270 lays the marker flat.
			switch (zoneTiles[cw].Direction)
			{
				case UnitDirections.East:
					num = 90f;
					break;
				case UnitDirections.South:
					num = 180f;
					break;
				case UnitDirections.West:
					num = 270f;
					break;
			}
			tiles[cw].transform.localEulerAngles = new Vector3(270f, num + 180f, 0f);
		}

		// Checked and DefaultChecked are set together, so the loaded values count as the unchanged
		// state.
		squadToggles[0].Checked = squadToggles[0].DefaultChecked = (((bool[])currentState["ForSquads"])[0]);
		squadToggles[1].Checked = squadToggles[1].DefaultChecked = (((bool[])currentState["ForSquads"])[1]);
		squadToggles[2].Checked = squadToggles[2].DefaultChecked = (((bool[])currentState["ForSquads"])[2]);
		squadToggles[3].Checked = squadToggles[3].DefaultChecked = (((bool[])currentState["ForSquads"])[3]);

		oneUnitOnlyBtn.Checked = oneUnitOnlyBtn.DefaultChecked = ((bool)currentState["OneUnitOnly"]);
		oneSquadOnlyBtn.Checked = oneSquadOnlyBtn.DefaultChecked = ((bool)currentState["OneSquadOnly"]);
	}

	public void OnToggleSquad(GameObject sender)
	{
		// The squad index comes from the second space-separated word of the sender's name, minus
		// one. A name ending in " 3" gives index 2.
		int squadNum = DataHelper.ParseInt(sender.name.Split(' ')[1]) - 1;
		// The bool[] inside currentState is changed in place before the commit.
		bool newVal = !(((bool[])currentState["ForSquads"])[squadNum]);
		((bool[]) currentState["ForSquads"])[squadNum] = newVal;
		CommitChanges("Deploy Zone changed");
	}

	public void OnToggleBoolBtn(GameObject sender)
	{
		switch (sender.name)
		{
			case "OneSquadOnly":
				// The sender's GameObject name picks which flag to invert. Any other name commits
				// with nothing changed.
				currentState["OneSquadOnly"] = !(bool) currentState["OneSquadOnly"];
				break;
			case "OneUnitOnly":
				currentState["OneUnitOnly"] = !(bool) currentState["OneUnitOnly"];
				break;
		}
		CommitChanges("Deploy Zone changed");
	}
	protected override void AfterDestroy()
	{
		// Removes the markers that Init parented under the scene component.
		foreach (GameObject t in tiles)
		{
			Destroy(t);
		}
	}
}
