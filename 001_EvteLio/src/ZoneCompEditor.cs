/*
 * Shows a zone's tiles. Init places one marker per entry in the TileOffsets state under the
 * component's object, offset from the center of its 2-unit grid cell and rotated by tile
 * direction. AfterDestroy removes these markers.
 */
using UnityEngine;

public class ZoneCompEditor : ComponentEditorBase
{
    private Vector3 center;
    public GameObject tileMarkerPrefab;
    private GameObject[] tiles;

    public override void Init()
    {
        SceneComponent comp = SceneComponent as SceneComponent;
        EvteLio.MissionControlSystem.ZoneTile[] tileOffsets = (EvteLio.MissionControlSystem.ZoneTile[])currentState["TileOffsets"];
        tiles = new GameObject[tileOffsets.Length];

        // Offset to the 2-unit cell center on x and z; e.g. x 5.3 halves to 2.65, floors to 2,
        // doubles to 4, minus 5.3 gives -1.3, and plus one gives -0.3.
        Vector3 centerPos = comp.transform.position / 2;
        centerPos.x = Mathf.Floor(centerPos.x);
        centerPos.z = Mathf.Floor(centerPos.z);
        centerPos = (centerPos * 2) - comp.transform.position;
        centerPos += Vector3.one;
        centerPos.y = 0;

        for (int i = 0; i < tileOffsets.Length; i++)
        {
            tiles[i] = NGUITools.AddChild(comp.gameObject, tileMarkerPrefab);
            tiles[i].transform.localPosition = (tileOffsets[i].Offset3 * 2) + centerPos;
            tiles[i].transform.localScale = new Vector3(4, 4, 1);
            float dir = 0;
            // West, South and East give 90, 180 and 270 degrees, any other direction keeps 0, and
            // 180 is then added.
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
            tiles[i].transform.localEulerAngles = new Vector3(270, dir + 180, 0);
        }
    }

    protected override void AfterDestroy()
    {
        foreach (GameObject g in tiles)
            UnityEngine.GameObject.Destroy(g);
    }
}
