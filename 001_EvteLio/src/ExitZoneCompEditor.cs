/*
 * Shows and edits an exit zone. Init places one rotated marker per zone tile under the component's
 * object and loads four squad checkboxes from the ForSquads state. OnToggleSquad flips one squad's
 * flag in that array and commits, and AfterDestroy removes the markers Init created.
 */
using UnityEngine;
using System;

public class ExitZoneCompEditor : ComponentEditorBase
{
    private Vector3 center;
    public GameObject tileMarkerPrefab;
    public CheckboxButton[] squadToggles;
    private GameObject[] tiles;

    public override void Init()
    {
        SceneComponent comp = SceneComponent as SceneComponent;
        EvteLio.MissionControlSystem.ZoneTile[] tileOffsets = (EvteLio.MissionControlSystem.ZoneTile[])currentState["TileOffsets"];
        tiles = new GameObject[tileOffsets.Length];

        // Finds the offset from the component to the center of its 2-unit grid cell on x and z;
        // e.g. x 5.3 halves to 2.65, floors to 2, doubles to 4, minus 5.3 gives -1.3, and plus one
        // gives -0.3.
        Vector3 centerPos = comp.transform.position / 2;
        centerPos.x = Mathf.Floor(centerPos.x);
        centerPos.z = Mathf.Floor(centerPos.z);
        centerPos = (centerPos * 2) - comp.transform.position;
        centerPos += Vector3.one;
        centerPos.y = 0;

        for (int i = 0; i < tileOffsets.Length; i++)
        {
            tiles[i] = NGUITools.AddChild(comp.gameObject, tileMarkerPrefab);
            // Tile offsets are in grid units, so each is doubled to 2 world units per tile before
            // the cell center is added.
            tiles[i].transform.localPosition = (tileOffsets[i].Offset3 * 2) + centerPos;
            tiles[i].transform.localScale = new Vector3(4, 4, 1);
            float dir = 0;
            switch (tileOffsets[i].Direction)
            {
                case GarroTix.NetworkedCombatSystem.UnitDirections.West:
                    dir = 90;
                    break;
                case GarroTix.NetworkedCombatSystem.UnitDirections.South:
                    dir = 180;
                    break;
                case GarroTix.NetworkedCombatSystem.UnitDirections.East:
                    dir = 270;
                    break;
            }
            // West, South and East give 90, 180 and 270 degrees, any other direction gives 0, and
            // 180 is added to each; e.g. South yields a y angle of 360.
            tiles[i].transform.localEulerAngles = new Vector3(270, dir + 180, 0);
        }
        squadToggles[0].Checked = squadToggles[0].DefaultChecked = ((bool[])currentState["ForSquads"])[0];
        squadToggles[1].Checked = squadToggles[1].DefaultChecked = ((bool[])currentState["ForSquads"])[1];
        squadToggles[2].Checked = squadToggles[2].DefaultChecked = ((bool[])currentState["ForSquads"])[2];
        squadToggles[3].Checked = squadToggles[3].DefaultChecked = ((bool[])currentState["ForSquads"])[3];
    }

    public void OnToggleSquad(GameObject sender)
    {
        // The second space-separated word of the sender's name is a 1-based squad number, so a
        // name such as "Squad 3" yields index 2.
        int squadNumber = GarroTix.Core.DataHelper.ParseInt(sender.name.Split(' ')[1]) - 1;
        bool isChecked = !((bool[])currentState["ForSquads"])[squadNumber];

        ((bool[])currentState["ForSquads"])[squadNumber] = isChecked;
        CommitChanges("Exit Zone changed");
    }

    protected override void AfterDestroy()
    {
        foreach (GameObject g in tiles)
            UnityEngine.GameObject.Destroy(g);
    }
}
