/*
 * Drives a test scene for endless mode levels. After a profile is picked, the user can generate a
 * level from a seed, place a single piece in a chosen direction, or join a second piece to it by
 * picking one connector on each. A game can then be started on the resulting model. Each change to
 * EndlessModeBuilder's model is followed by UpdateGrid, which resizes the grid view if needed,
 * rebuilds the piece objects and marks connector tiles by type. Update only pans and zooms the
 * camera, and does nothing until a profile is loaded.
 */
using System.Collections.Generic;
using System.Collections ;
using UnityEngine;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model ;

public class EndlessModeStarter : MonoBehaviour
{
	public Grid grid ;
	public readonly float cameraSpeed = 25f ;
	public readonly float cameraZoomSpeed = 20f ;
	public Camera cam ;
	
	private PieceDefinition connectPiece ;
	private GridModel gridModel ;
	private UnitDirections direction = UnitDirections.West ;
	private string pieceName = string.Empty ;
	
	private Vector2 scrollPos = Vector2.zero ;
	private GameObject prefabsContainer ;
	
	private Vector3 camOriginalPosition ;
	private float camDefaultZoom ;
	
	/// <summary>
	/// Indices into AllConnectors of the first piece and of connectPiece; they persist across
	/// frames and across piece changes.
	/// </summary>
	private int connector1 ;
	private int connector2 ;
	
	private bool profileLoaded = false ;
	private List<string> profiles ;
	
	private bool removeStartPoints = true ;
	private bool showOverridenConnectors = true ;
	
	private string seed = string.Empty ;
	
	public static EndlessModeStarter Instance { get; private set ;}
	
	private void Awake()
	{
		Instance = this ;	
		
		// Kept so the keypad reset keys can restore the starting view.
		camOriginalPosition = cam.transform.position ;
		camDefaultZoom = cam.orthographicSize ;
	}
		
	private void Start()
	{		
		profiles = EndlessModeManager.Instance.GetProfiles();
		Localizer.SetLanguage(SystemSettings.Instance.PreferredLanguage) ;
		GameController.InitGlobal() ; 
		AchievementManager.Instance.Init() ;
		EvteLio.SpaceHulk.GUI.LibrariumLoader.Instance.LoadXML() ;
		GameController.CleanMemory() ;
	}
	
	private void Update()
	{
		if (!profileLoaded)
		{
			return ;
		}
		
		float h = Input.GetAxis("Horizontal") ;
		if (h != 0)
		{
			cam.transform.position += Vector3.right * h * Time.deltaTime * cameraSpeed ;
		}
		
		float v = Input.GetAxis("Vertical") ;
		if (v != 0)
		{
			cam.transform.position += Vector3.forward * v * Time.deltaTime * cameraSpeed ;
		}
		
		// Keypad3 shrinks the orthographic size (zooms in) down to a floor of 1; Keypad2 grows it
		// with no upper limit.
		if (Input.GetKey(KeyCode.Keypad3))
		{
			cam.orthographicSize -= (Time.deltaTime * cameraZoomSpeed) ;
			if (cam.orthographicSize < 1)
				cam.orthographicSize = 1f ;
		}
		
		if (Input.GetKey(KeyCode.Keypad2))
		{
			cam.orthographicSize += (Time.deltaTime * cameraZoomSpeed) ;
		}
		
		// GetKeyUp fires once on release, so these resets run once per press.
		if (Input.GetKeyUp(KeyCode.Keypad0))
		{
			cam.transform.position = camOriginalPosition ;
		}
		
		if (Input.GetKeyUp(KeyCode.Keypad1))
		{
			cam.orthographicSize = camDefaultZoom ;
		}
		
		if (Input.GetKeyUp(KeyCode.Keypad4))
		{
			cam.transform.position = camOriginalPosition ;
			cam.orthographicSize = camDefaultZoom ;
		}
	}
	
	private void OnGUI()
	{		
		if (GUILayout.Button("Main Menu"))
		{
			Application.LoadLevel(Scenes.MainMenu) ;
			return ;
		}
		
		if (!profileLoaded)
		{
			LoadProfileUI() ;
			return ;
		}

		// Each action returns right after changing the model, so the rest of this frame's layout
		// is not drawn from the old model.
		if (GUILayout.Button("RANDOM"))
		{
			int seedNum ;
			// Any text that does not parse as an int, including empty text, becomes -1 and is
			// passed as both arguments.
			if (!int.TryParse(seed, out seedNum))
				seedNum = -1 ;
		
			EndlessModeBuilder.Instance.GenerateLevel(seedNum, seedNum) ;
			UpdateGrid() ;
			return ;
		}
		GUILayout.Label("Seed (empty for random): ") ;
		seed = GUILayout.TextField(seed) ;
		
		
		removeStartPoints = GUILayout.Toggle(removeStartPoints, "Remove start/end markup") ;
		showOverridenConnectors = GUILayout.Toggle(showOverridenConnectors, "Show overriden connectors") ;
					
		EndlessModeModel model = EndlessModeBuilder.Instance.Model ;
		GUILayout.BeginVertical() ;
		GUILayout.Label("Test indiviual pieces: ") ;
		
		GUILayout.BeginHorizontal() ;
		// Casts 0 through 3 to UnitDirections; the toggle for the current direction reports true
		// every frame, so a rebuild happens only when a different one is clicked.
		for(int i = 0; i < 4 ; i ++)
		{
			UnitDirections currentDirection = (UnitDirections)i ;
			if (GUILayout.Toggle(currentDirection == direction, currentDirection.ToString()))
			{
				bool switchDirection = direction != currentDirection ;
				direction = currentDirection ;
				if (switchDirection & !string.IsNullOrEmpty(pieceName))
				{
					EndlessModeBuilder.Instance.SetSinglePiece(pieceName, "Lab", direction) ;
					UpdateGrid() ;
				}
			}
		}
		GUILayout.EndHorizontal() ;
		if (!string.IsNullOrEmpty(pieceName))
		{		
			if (GUILayout.Button("DEPLOY " + pieceName))
			{	
				EndlessModeBuilder.Instance.SetSinglePiece(pieceName, "Lab", direction) ;
				UpdateGrid() ;
			}
		}
		
		ShowTestConnectUI(model) ;

		if (model != null)
		{
			
			string startTestGameLabel = string.Empty ;
			if (model.Pieces.Count == 1)
			{
				startTestGameLabel = "TEST: " + model.Pieces[0].Definition.Name + " - " + direction.ToString() ;
			}
			else
			{
				startTestGameLabel = "TEST multiple pieces" ;
			}
			
			if (GUILayout.Button(startTestGameLabel))
			{
				StartTest() ;
				return ;
			}
		}
		
		scrollPos = GUILayout.BeginScrollView(scrollPos) ;
		// Only the toggle matching pieceName shows as on, so the list acts as a single choice.
		foreach(string pieceNameTest in EndlessModeManager.Instance.PieceNames)
		{
			if (GUILayout.Toggle(pieceNameTest == pieceName, pieceNameTest))
			{
				pieceName = pieceNameTest ;
			}
		}
		GUILayout.EndScrollView() ;
		GUILayout.EndVertical() ;
	}
	
	private void LoadProfileUI()
	{
		GUILayout.Label("Load profile: ") ;
		
		foreach(string profileName in profiles)
		{
			if (GUILayout.Button(profileName))
			{
				// Loads the profile, makes a 40 by 40 grid and selects the first piece name;
				// PieceNames needs at least one entry here.
				EndlessModeManager.Instance.LoadProfile(profileName);
				InitGrid(40, 40) ;
				pieceName = EndlessModeManager.Instance.PieceNames[0] ;
				
				profileLoaded = true ;
			}
		}
	}
	
	private void ShowTestConnectUI(EndlessModeModel model)
	{
		// test connect two pieces
		if (model == null)
			return ;
		

		// Offered only when the model holds exactly one piece and that piece has connectors.
		if (model.Pieces.Count == 1)
		{
			PieceDefinition firstPieceDef = model.Pieces[0].Definition ;
			if (firstPieceDef.Connectors.Count > 0)
			{				
				ConnectUI(firstPieceDef, true, ref connector1) ;
				
				// The definition is reloaded only when the selected name changes, not every frame.
				if (connectPiece == null || connectPiece.Name != pieceName)
				{
					connectPiece = EndlessModeManager.Instance.LoadPieceDefinition(pieceName) ;
				}
				
				if (connectPiece != null)
				{
					ConnectUI(connectPiece, false, ref connector2) ;
					
					if (GUILayout.Button("CONNECT"))
					{
						TestConnect(model) ;
					}
				}
				else
				{
					GUILayout.Label("ERROR: cannot load " + pieceName) ;
				}
			}
		}
	}
	
	private void ConnectUI(PieceDefinition pieceDef, bool fr, ref int connectorNum)
	{
		GUILayout.Label("Connect " + (fr ? "from" : "to") + ": " + pieceDef.Name) ;
		GUILayout.BeginHorizontal() ;
		List<PieceTileDefinition> defs = pieceDef.AllConnectors ;
		for (int i = 0 ; i < defs.Count ; i ++)
		{
			PieceTileDefinition d = defs[i] ;
			// The label joins the index with the first two letters of the connector type and of
			// the direction; both names need at least two characters.
			if (GUILayout.Toggle(i == connectorNum, i.ToString() + "-" + d.Connector.ToString().Substring(0, 2) + "-" + d.Direction.ToString().Substring(0, 2)))
		    {
				connectorNum = i ;
			}
		}
		GUILayout.EndHorizontal() ;
	}
	
	private void StartTest()
	{
		// Resets the world, fixes the campaign key, generates units, clears the level name and
		// applies the default difficulty before the game starts on the builder's model.
		WorldModel.Instance.Reset() ;
		WorldModel.Instance.CurrentCampaignKey = "SinOfDamnation";
		WorldModel.Instance.GenerateUnits() ;
		GameStartData.LevelName = string.Empty ;
		WorldModel.Instance.GameDifficulty = (GameDifficulty)SystemSettings.Instance.DefaultDifficultyIndex ;

		GameController.StartEndlessModeGame(EndlessModeBuilder.Instance.Model) ;
	}
		
	private void InitGrid(int m, int n)
	{
		gridModel = new GridModel() ;
		gridModel.InitSquare(m, n) ;
		
		grid.Clear() ;
		grid.Init(gridModel) ;
	}
	
	private void UpdateGrid()
	{ 
		EndlessModeModel model = EndlessModeBuilder.Instance.Model;
		
		// The grid view is rebuilt only when the map size differs from the current one.
		if (grid.Model.M != model.M || grid.Model.N != model.N)
		{
			InitGrid(model.M, model.N) ;
		}
		
		// The previous container is destroyed so that piece objects from the last layout do not
		// stay in the scene.
		if (prefabsContainer != null)
		{
			GameObject.Destroy(prefabsContainer) ;
		}
		
		ArrayList entranceTiles = new ArrayList();
		ArrayList exitTiles = new ArrayList();
		ArrayList anyTiles = new ArrayList();
		
		ArrayList entranceTilesDirs = new ArrayList() ;
		ArrayList exitTilesDirs = new ArrayList() ;
		ArrayList anyTilesDirs = new ArrayList() ;
		
		prefabsContainer  = new GameObject("Container") ;
				
		foreach(PieceModel p in model.Pieces)
		{			
			GameObject go = EndlessModeManager.Instance.InstantiatePiece(p) ;
			EndlessModeManager.Instance.RemoveSectionLights(go) ;
			
			if (removeStartPoints)
			{
				EndlessModeManager.Instance.RemoveMarkers(go) ;
			}
			
			// Placement is relative to the grid's world position.
			p.SetObjectTransform(go.transform, true, grid.transform.position) ;
			go.transform.parent = prefabsContainer.transform ;
			
			
			AddGridConnectors(anyTiles, anyTilesDirs, ConnectorType.Any, p, model) ;
			AddGridConnectors(entranceTiles, entranceTilesDirs, ConnectorType.Entrance, p, model) ;
			AddGridConnectors(exitTiles, exitTilesDirs, ConnectorType.Exit, p, model) ;
		}
		
		SetConnectorTiles("connectorAny", 
						  "selectedAnyConnector", 
						  anyTiles, anyTilesDirs) ;
		
		SetConnectorTiles("connectorEntrance",
						  "selectedEntranceConnector",
						  entranceTiles, entranceTilesDirs) ;
		
		SetConnectorTiles("connectorExit",
						  "selectedExitConnector",
						  exitTiles, exitTilesDirs) ;
	}	
	
	private void SetConnectorTiles(string groupName, 
		                           string stateName, 
		                           ArrayList tiles,
		                           ArrayList dirs)
	{
		// The group is always cleared first, so old highlights disappear even when a type has no
		// tiles now.
		grid.ClearGroupState(groupName) ;
		if (tiles.Count > 0)
		{
			grid.SetGroupState(groupName, stateName, tiles, dirs) ;
		}
	}
	
	private void AddGridConnectors(ArrayList connectors, ArrayList connectorsDirs, ConnectorType connectorType, PieceModel piece, EndlessModeModel model)
	{
		List<PieceTileDefinition> pieceConnectors ;
		// The toggle chooses between the piece's own connectors and those of its definition.
		if (showOverridenConnectors)
		{
			pieceConnectors = piece.GetConnectors(connectorType) ;
		}
		else 
		{
			pieceConnectors = piece.Definition.GetConnectors(connectorType) ;
		}
		
		if (pieceConnectors.Count == 0)
			return ;
			
		foreach(PieceTileDefinition def in pieceConnectors)
		{	
			// The definition's tile id and direction are mapped through the piece's placement and
			// rotation; tiles and dirs stay parallel by index.
			int tileId = piece.OffsetTileId(def.Id, model) ;
			UnitDirections direction = piece.RotateDirection(def.Direction) ;
			
			
			GridTile t = grid.GetTile(tileId) ;
			connectors.Add(t) ;
			
			connectorsDirs.Add(new Vector3(0, SceneComponent.DirectionToRotation(direction), 0)) ;
		}
	}
	
	private void TestConnect(EndlessModeModel model)
	{
		PieceModel piece1 = model.Pieces[0] ;
		// The stored connector indices may belong to an earlier piece, so they are checked before
		// anything is added.
		if (connector1 >= piece1.Definition.AllConnectors.Count || connector2 >= connectPiece.AllConnectors.Count)
		{
			Debug.LW("Cannot connect because a selected connector is out of range !") ;
			return ;
		}
		// The second piece joins the model before the connect attempt; on failure it is removed,
		// so the model returns to one piece.
		PieceModel piece2 = model.AddPiece(connectPiece, "Gang") ;
		
		PieceTileDefinition def1 = piece1.Definition.AllConnectors[connector1] ;
		PieceTileDefinition def2 = piece2.Definition.AllConnectors[connector2] ;
		
		bool success = EndlessModeBuilder.Instance.TryConnectPieces(piece1, piece2, def1, def2) ; 
		
		if (success)
		{
			// RecalculateGrid must come before UpdateGrid, which reads the model's M and N.
			model.RecalculateGrid() ; 
			UpdateGrid() ;
			
			Debug.LW("Connected " + piece1.Position 
			       + " <--->  " + piece2.Position) ;
		}
		else
		{
			model.RemovePiece(piece2) ;
			Debug.LW("Cannot connect because of the intersection !") ;
		}
	}
}
