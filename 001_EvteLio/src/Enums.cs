/*
 * Shared enums, interfaces and delegates in the global namespace: difficulty modifiers, HUD modes,
 * game states and transitions, layer numbers, level sections, light behaviours, and contracts for
 * action selection, input, hit handling, scroll lists and weapon visuals. Nothing here holds state
 * or logic. Enums with explicit values fix the integer for each member. The rest number from 0 in
 * declaration order, so reordering them changes their stored numbers.
 */
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Values step by one from -1 (Less) to 2 (EvenMore), with None at 0.
/// </summary>
public enum GameDifficultyApBonus {
	Less = -1,
	None = 0,
	More = 1,
	EvenMore = 2
};

/// <summary>
/// Same four names as the AP bonus but in steps of five: -5, 0, 5 and 10.
/// </summary>
public enum GameDifficultyCTHBonus {
	Less = -5,
	None = 0,
	More = 5,
	EvenMore = 10
};

public enum GameDifficultyReinforcementsType {
	ReviveTroops,
	SameLevelTroops,
	MinusOneLevelTroops,
	RookieTroops
};

/// <summary>
/// Same numbers as the CTH bonus, -5 to 10 in steps of five.
/// </summary>
public enum GameDifficultySpawnRateBonus {
	Less = -5,
	None = 0,
	More = 5,
	EvenMore = 10
};

public enum GameHUDMode {
	Disabled,
	Overview,
	UnitsPlacement,
	Game,
	Thinking,
	NetworkWait,
	GameOver
};

/// <summary>
/// Layer numbers are fixed explicitly. No member has 17, 18 or 20 to 24, so casting one of those
/// gives an unnamed value.
/// </summary>
public enum GameLayers {
	GridLayer = 8,
	UnitsLayer = 9, 
	GUILayer = 10,
	CameraBoundsLayer = 11,
	WallLayer = 12,
	GUIUnitLayer = 13,
	RoofLayer = 14,
	EditorLayer = 15,
	NGUI = 16,
	SceneUI = 19,
	DeadUnitsLayer = 25,
};

public enum GameMood{
	NONE,
	PEACEFUL, 
	ENEMYCLOSE, 
	COMBAT,
	STORY
};


public enum GameStates {
	None,
	UserInput,
	AIInput,
	GameInput,
	Processing,
	NetworkWait,
	GamePaused,
	Interrupted,
	BeforeUserInput,
	BeforeAIInput
};

public enum GameTransitions {
	Init,
	InitRemote,
	UserAction,
	GameAction,
	PreUserAction,
	AIAction,
	AIControls,
	UserControls,
	UserToStoryControls,
	PauseGame,
	UnpauseGame,
	InterruptGame,
	ActionSelected,
	AISelectionDone,
	WaitNetworkState,
	ReceivedNetworkState,
    InitProcessing
};

public enum GameType {
	None,
	Single,
	P2P,
	NetworkVS,
	NetworkCOOP
};

public interface IGUIAlign
{
	void AlignElements();
}

public interface ILevelEditorScreen
{
	void Initialize();
	void Display();
	void UpdateEvent();
	bool MouseInWindow();
}

public enum InputManagerMessages
{
	Pan,
	Zoom,
	Rotate,
	Click,
	PanTo,
	SwitchUnit,
	SwitchUnitBack,
	NumButton,
};

public interface ILOSWeaponFX
{
	void ActivateField();
	void DeactivateField();
};

public enum LadderDirection
{
	Up,
	Down
};

public enum LightCurve
{
	Flicker,
	FlickerDiscreet,
	Linear,
	Idle,
	None
};

public enum LightCurveDirection
{
	Forward,
	Backward
};

public enum LightShaftsShadowmapMode
{
	Dynamic,
	Static
};

public enum LightState
{
	On,
	Off,
	Broken
};

public enum LightSwitchSequence
{
	Ordered,
	OrderedReversed,
	Random,
	Simultaneous
};

public enum LightSwitchSequenceTiming
{
	None,
	Fixed,
	Random
};

public interface IInput
{
	void UpdateInput();
	void LateUpdateInput();
}

public enum MissionType
{
	Normal,
	Cleanse
};

/// <summary>
/// Callback that receives the screen being left and the screen being entered.
/// </summary>
public delegate void OnScreenTransitionDelegate(GUIScreens from, GUIScreens to);

public enum MultiplayerMessages {
	LoginResult,
	CreateAccountResult,
	NotificationReceived,
	NewsLineReceived,
	MultiplayerStateChanged,
	StartGame,
	JoinLobbyResult
}

/// <summary>
/// Action selection contract. Action views are found by type and selected through Safe* calls that
/// return Selected, Deselected or Refused. Action names can be restricted with a hint object
/// through RestrictAction and read back from the RestrictedActions dictionary.
/// </summary>
public interface IActionManager {
	
	Dictionary<String, Object> RestrictedActions {
		get;
	}
	
	ActionView FindActionView(Type actionViewType);
	SelectActionResult SafeSelectActionView<T>(params object[] args) where T : ActionView;
	SelectActionResult SafeSelectAction(Type type, params object[] args);
	bool IsActionAvailable<T>(params object[] args) where T : ActionView;
	bool IsAvaliable(Type actionViewType, params object[] args);
	
	void Cleanup();
	void ClearState();
	void TurnStarted();
	void SelectPlayerUnit();
	
	void RestrictAction(string action, object hintMessage);
	void AllowAllActions();
	
	void ProcessEmptyClick();
	void RefuseAction();
	
	void PerformAction(GarroTix.NetworkedCombatSystem.IAction action);
	
	 ActionView CurrentActionView {
		get;
	}
	
	GarroTix.NetworkedCombatSystem.SHTileModel LastConfirmationTile { get; }
	GarroTix.NetworkedCombatSystem.SHTileModel TileToConfirm { get; set; }

	string RefuseMessage { get; set; }
	
	/// <summary>
	/// The requested type and argument array have the same shape as the Type and params object[]
	/// parameters of SafeSelectAction and IsAvaliable.
	/// </summary>
	Type RequestedActionViewType {
		get;
		set;
	}
	
	object[] RequestedActionArguments {
		get;
		set;
	}
	
    bool CanUseTile(GarroTix.NetworkedCombatSystem.GridTile tile);
	void NextTile(float angle);
};

public enum NetworkViewMessages
{
	NetworkError,
	LoginError,
	JoinedRoom,
	JoinRoomFailed,
	MessageReceived,
	LobbyMessage,
	ConnectionLost,
	RoomUserChange,
	RoomUserCountChange,
	RoomCapacityChange,
	RoomCreateResult,
	RoomRemove,
	RoomVariablesUpdate,
	UserVariablesUpdate
};

public enum PieceDifficulty {
	Easy,
	Normal,
	Hard
};

public enum PieceType {
	Normal,
	Corridor,
	Entrance,
	Exit,
	EndCap
};

public enum PurchaseMessages
{
	OrderIdResponse,
	PurchaseItemsResponse,
	DLCInstalled
}

public enum SelectActionResult {
	Selected,
	Deselected,
	Refused
}

/// <summary>
/// Serializable, with Invalid fixed at 0, so an unset field reads Invalid. Later members count up
/// from 1, and inserting one in the middle shifts the number of every member after it.
/// </summary>
[System.Serializable]
public enum SectionType {
	Invalid = 0,
	Air_Ducts_1x1,
	Air_Ducts_1x2,
	Air_Ducts_1x3,
	Air_Ducts_1x4,
	Air_Ducts_1x5,
	Corner,
	Corridor_1x1,
	Corridor_1x2,
	Corridor_1x3,
	Corridor_1x4,
	Corridor_1x5,
	Cross_Section,
	Dead_End,
	Hallway_3x1,
	Hallway_3x2,
	Hallway_3x3,
	Hallway_3x4,
	Hallway_Corner,
	Hallway_Dead_End,
	Hallway_T_Section,
	Room_3x3,
	Room_5x5,
	Room_5x4,
	Room_2x2,
	S_Section1,
	S_Section2,
	S_Section3,
	Spiral_Section,
	T_Section,
	Large_T_Section,
	Vista,
	Door
};
	
public enum TextEffectType {
    NONE,
	APPEAR,
	RANDOM,
	RANDOMTYPELOOP,
	COUNTUP,
	COUNTDOWN,
	COUNTUPFROM,
	CAPITALAPPEAR,
};

public enum TileClickType
{
	Click,
	Hold,
	Over,
	Down
};

public enum Variation {
	Normal,
	Frozen
};

/// <summary>
/// Callback that receives the tree element that was clicked.
/// </summary>
public delegate void TreeElementClickedDelegate(TreeElement element);

public enum TreeElementType
{
	Folder,
	Object
};

/// <summary>
/// Hit handler contract: Init takes a UnitManager, Hit takes the attacker, the weapon and a
/// Hashtable of arguments, and UpdateHitState takes no arguments.
/// </summary>
public interface UnitHitHandler {
	void Init(UnitManager unitManager);
	
	void Hit(GarroTix.NetworkedCombatSystem.Model.SHUnit attacker, GarroTix.NetworkedCombatSystem.SHWeapon weapon, Hashtable arguments);
	void UpdateHitState();
}


public enum IMGFormat
{
	Tga,
	Jpg
}

public enum IdleBehavior {
	None,
	IdleOnStart,
	IdleAfterActivate
};

public interface IScrollListDispatcher
{
	void CurrentIndex(int index);
}

public interface IScrollListItem
{
	/// <summary>
	/// Receives the controller, a main index, the item index i and a fixed-adjustment flag.
	/// </summary>
	void AjustView(ScrollListController controller, int mainIndex, int i, bool fixedAjustment);
}

public interface IWeaponVisualState {
	void UpdateState(GarroTix.NetworkedCombatSystem.Model.SHUnit unit, GarroTix.NetworkedCombatSystem.SHWeapon weapon);
}
