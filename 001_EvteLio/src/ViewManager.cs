using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;

/// <summary>
/// What the board shows around the actions: the highlighted tiles of the selected view (moves,
/// targets, teammates, kit tiles) as grid group states, the confirmation tile, the flame and psychic
/// area previews, the tile info, the turn arrows, the highlighted unit and the lurk zones; and the
/// prefabs, materials and sounds the event views instantiate.
/// </summary>
public class ViewManager : MonoBehaviour
{
	/// <summary>
	/// Where objects that are off the board are parked.
	/// </summary>
	public static readonly Vector3 FarPosition = new Vector3(-10000, -10000, -10000);

	public const string SelectionGroup = GridGroupID.selection;
	public const string FireGroup = "selectionFire";
	public const string ExtraGroup = GridGroupID.selectionExtra;
	public const string ConfirmationGroup = GridGroupID.confirmation;
	public const string FlameGroup = "flameRange";
	public const string PsiGroup = "psiRange";

	public Material moveTileSelectorMat;
	public Material fireTileSelectorMat;
	public Material deployTileSelectorMat;
	public Material lurkZoneBlockOutlineMat;
	public float lurkZoneOutlineWidth = 2.0f;

	public GameObject psychicStormPrefab;
	public GameObject murderousHurricane;
	public GameObject mindWormPrefab;
	public GameObject hellFirePrefab;
	public GameObject lightingBoltPrefab;
	public GameObject presciencePrefab;
	public GameObject salamandersFlameJetPrefab;
	public GameObject bloodBoilGSPrefab;
	public GameObject bloodBoilCasterPrefab;
	public GameObject bloodBoilAreaPrefab;
	public GameObject apothecaryReceiverPrefab;
	public GameObject apothecaryDamageReceiverPrefab;
	public GameObject unitOverwatchIconPrefab;
	public GameObject unitJammedIconPrefab;
	public GameObject unitGuardIconPrefab;
	public GameObject entryObjectPrefab;
	public GameObject lurkZonePrefab;

	public AudioClip startFireSound;
	public AudioClip fireLoopSound;

	[SerializeField]
	private TurnUnitObject turnObject;
	[SerializeField]
	private TileInfoView tileInfoView;
	[SerializeField]
	private FlightsimMarkers flightsimMarkers;

	private SHTileModel confirmationTile;
	private Material confirmationMaterial;
	private SHUnit highlightedUnit;
	private readonly Dictionary<int, LurkZoneObject> lurkZones = new Dictionary<int, LurkZoneObject>();
	private readonly List<LurkZoneObject> selectedLurkZones = new List<LurkZoneObject>();

	public static ViewManager Instance { get; private set; }

	private void Awake()
	{
		Instance = this;
	}

	protected void OnDestroy()
	{
		if (Instance == this)
			Instance = null;
	}

	public TurnUnitObject TurnObject
	{
		get { return turnObject; }
	}

	public FlightsimMarkers FlightsimMarkers
	{
		get { return flightsimMarkers; }
	}

	private global::Grid Grid
	{
		get { return GameManager.Instance.Grid; }
	}

	private ArrayList ToGridTiles(IEnumerable tiles)
	{
		ArrayList gridTiles = new ArrayList();
		if (tiles == null)
			return gridTiles;
		foreach (object tile in tiles)
		{
			TileModel model = tile as TileModel;
			if (model == null && tile is GameUnit)
				model = ((GameUnit)tile).SafeTile;
			GridTile gridTile = model != null ? Grid.GetTile(model.Id) : tile as GridTile;
			if (gridTile != null)
				gridTiles.Add(gridTile);
		}
		return gridTiles;
	}

	#region tile selections

	/// <summary>
	/// The tiles the unit can move to; fire tiles are shown by SelectBattleTiles.
	/// </summary>
	public void SelectUsualMoveTiles(SHUnit unit, IEnumerable moveTiles, IEnumerable fireTiles)
	{
		Grid.SetGroupState(SelectionGroup, GridStateID.selectedMove, ToGridTiles(moveTiles), null, false);
	}

	public void SelectTeammatesTiles(SHUnit unit, IEnumerable tiles)
	{
		Grid.SetGroupState(SelectionGroup, GridStateID.selectedTeammate, ToGridTiles(tiles), null, false);
	}

	/// <summary>
	/// The tiles (or the tiles of the units) the unit can attack.
	/// </summary>
	public void SelectBattleTiles(SHUnit unit, IEnumerable tiles)
	{
		Grid.SetGroupState(FireGroup, GridStateID.selectedFire, ToGridTiles(tiles), null, false);
	}

	public void SelectKitTiles(SHUnit unit, IEnumerable tiles)
	{
		Grid.SetGroupState(ExtraGroup, GridStateID.selectedDeploy, ToGridTiles(tiles), null, false);
	}

	public void ClearSelectionFire()
	{
		Grid.ClearGroupState(FireGroup);
	}

	/// <summary>
	/// Removes every highlight of the board.
	/// </summary>
	public void ClearSelection()
	{
		if (GameManager.Instance == null)
			return;
		Grid.ClearGroupState(SelectionGroup);
		Grid.ClearGroupState(FireGroup);
		Grid.ClearGroupState(ExtraGroup);
		DeselectConfirmation();
		ClearFlameRange();
		ClearPsiAreaRange();
		HideTileInfo();
		HideTurnObjects();
		ClearHighlightUnit();
		foreach (LurkZoneObject zone in selectedLurkZones)
		{
			if (zone != null)
				zone.DeselectForPlace();
		}
		selectedLurkZones.Clear();
	}

	public void SelectConfirmationTile(SHTileModel tile, Material material)
	{
		confirmationTile = tile;
		confirmationMaterial = material;
		ArrayList tiles = new ArrayList();
		GridTile gridTile = tile != null ? Grid.GetTile(tile.Id) : null;
		if (gridTile != null)
			tiles.Add(gridTile);
		Grid.SetGroupState(ConfirmationGroup, GridStateID.selectedConfirm, tiles);
	}

	public void DeselectConfirmation()
	{
		confirmationTile = null;
		confirmationMaterial = null;
		if (GameManager.Instance != null)
			Grid.ClearGroupState(ConfirmationGroup);
	}

	/// <summary>
	/// The tiles a flamer at the tile would burn with the template, aimed along the angle.
	/// </summary>
	public void SelectFlameRange(SHTileModel fromTile, ArrayList affectedTiles, FireTemplateId templateId, float angle)
	{
		Grid.SetGroupState(FlameGroup, templateId.ToString(), ToGridTiles(affectedTiles));
	}

	public void ClearFlameRange()
	{
		if (GameManager.Instance != null)
			Grid.ClearGroupState(FlameGroup);
	}

	/// <summary>
	/// The area a psychic power aimed at the tile would strike.
	/// </summary>
	public void SelectPsiAreaRange(SHTileModel targetTile, ArrayList affectedTiles, FireTemplateId templateId)
	{
		ArrayList tiles = ToGridTiles(affectedTiles);
		GridTile target = targetTile != null ? Grid.GetTile(targetTile.Id) : null;
		if (target != null && !tiles.Contains(target))
			tiles.Add(target);
		Grid.SetGroupState(PsiGroup, templateId.ToString(), tiles);
	}

	public void ClearPsiAreaRange()
	{
		if (GameManager.Instance != null)
			Grid.ClearGroupState(PsiGroup);
	}

	/// <summary>
	/// Marks the lurk place as one a blip can be placed into.
	/// </summary>
	public void SelectLurkPlace(LurkPlace lurkPlace)
	{
		if (lurkPlace == null)
			return;
		LurkZoneObject zone;
		if (lurkZones.TryGetValue(lurkPlace.EntryPoint.Id, out zone) && zone != null)
		{
			zone.SelectForPlace();
			selectedLurkZones.Add(zone);
		}
	}

	#endregion

	#region tile info, unit highlight, turn objects

	public void ShowTileInfo(SHUnit unit, SHTileModel tile, SHUnitItem item, TileInfoView.TileInfoMode mode, int cost)
	{
		if (tileInfoView == null || tile == null || tile.View == null)
			return;
		tileInfoView.transform.position = tile.View.GetObjectPosition();
		tileInfoView.gameObject.SetActive(true);
		tileInfoView.UpdateDisplay(unit, tile, item, mode, cost);
	}

	public void HideTileInfo()
	{
		if (tileInfoView == null)
			return;
		tileInfoView.CancelDisplay();
		tileInfoView.gameObject.SetActive(false);
	}

	/// <summary>
	/// Highlights a unit the player may switch to.
	/// </summary>
	public void SelectHighlightUnit(SHUnit unit)
	{
		highlightedUnit = unit;
	}

	public void ClearHighlightUnit()
	{
		highlightedUnit = null;
	}

	/// <summary>
	/// Shows the turn arrows on the tile: after a move to it (canWalk, with the move's cost and
	/// arrival facing) or for a turn in place.
	/// </summary>
	public void ShowTurnObjects(SHTileModel tile, UnitDirections direction, bool canWalk, int cost, GamePathNode pathNode)
	{
		if (turnObject == null || tile == null)
			return;
		SHUnit unit = Combat.TurnController.GetCurrentUnit() as SHUnit;
		turnObject.gameObject.SetActive(true);
		if (tile.View != null)
			turnObject.transform.position = tile.View.GetObjectPosition();
		UnitDirections tileDir = canWalk ? direction : (unit != null ? unit.Direction : direction);
		int apToMove = unit != null ? unit.AP - cost : 0;
		bool hasFreeTurn = unit != null && unit.HasFreeTurn;
		turnObject.UpdateObjects(tile, tileDir, unit, canWalk, apToMove, hasFreeTurn);
	}

	public void HideTurnObjects()
	{
		if (turnObject == null)
			return;
		turnObject.gameObject.SetActive(false);
	}

	#endregion

	#region lurk zones

	/// <summary>
	/// Builds the object of each lurk place once and refreshes what they show.
	/// </summary>
	public void UpdateLurkZones()
	{
		if (SHModel.Instance.GenestealerData == null)
			return;
		foreach (LurkPlace place in SHModel.Instance.GenestealerData.LurkPlaces.Values)
		{
			LurkZoneObject zone;
			if (!lurkZones.TryGetValue(place.EntryPoint.Id, out zone) || zone == null)
			{
				GameObject go = lurkZonePrefab != null ? Instantiate(lurkZonePrefab) as GameObject : new GameObject();
				go.name = "LurkZone_" + place.EntryPoint.Id;
				go.transform.parent = transform;
				zone = go.GetComponent<LurkZoneObject>();
				if (zone == null)
					zone = go.AddComponent<LurkZoneObject>();
				lurkZones[place.EntryPoint.Id] = zone;
			}
			zone.UpdateInfo(place);
		}
	}

	#endregion
}
