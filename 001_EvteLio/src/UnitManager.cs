using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;
using Animator = EvteLio.SpaceHulk.View.Animator;

/// <summary>
/// The view of one unit: its model object in the scene with the animator, the weapons and the
/// handlers that animate moves, overwatch and auto fire. GetInstance finds the view of a unit;
/// GameManager creates the views with Create. AsyncEvent is the event the unit still plays while
/// the event queue goes on (a move with reaction fire); input waits for it.
/// </summary>
public class UnitManager : MonoBehaviour
{
	/// <summary>
	/// Speed of SmoothLookCoroutine: the share of the remaining angle turned per frame at 30 fps.
	/// </summary>
	public static readonly float smoothLookDamping = 6.0f;

	/// <summary>
	/// Degrees a unit turns per second when it turns in place.
	/// </summary>
	private const float TurnSpeed = 270.0f;

	private static readonly Dictionary<int, UnitManager> instances = new Dictionary<int, UnitManager>();

	// units whose dead body was removed from the board; they get no view again
	private static readonly HashSet<int> destroyedUnits = new HashSet<int>();

	/// <summary>
	/// Mission phases a dead genestealer's body stays on the board (SHModel counts it down).
	/// </summary>
	public int TurnsToDestruction = 2;

	/// <summary>
	/// The point blood and hit effects are placed at; the unit's own transform when not set.
	/// </summary>
	public Transform bloodTransform;

	/// <summary>
	/// The bone that turns the upper body against the legs; the unit's own transform when not set.
	/// </summary>
	[SerializeField]
	private Transform upperBody;

	/// <summary>
	/// The node that cancels the root motion turn of a walk clip (soldier moves).
	/// </summary>
	[SerializeField]
	private Transform counterTurn;

	/// <summary>
	/// Where the shoulder (POV) camera sits on the model; the unit's own transform when not set.
	/// </summary>
	[SerializeField]
	private Transform povCamera;

	private SHUnit unit;
	private Animator animator;
	private IResultEvent asyncEvent;
	private Coroutine smoothLook;
	private bool burning;
	private bool acidBurning;
	private bool perceptionPing;
	private int perceptionRange;
	private string nextAnimationName;
	private Vector3 nextAnimationForward = Vector3.forward;
	private Quaternion upperBodyRotation = Quaternion.identity;

	public static UnitManager GetInstance(GameUnit unit)
	{
		if (unit == null)
			return null;
		UnitManager um;
		if (instances.TryGetValue(unit.Id, out um) && um != null)
			return um;
		return null;
	}

	/// <summary>
	/// Every unit view of the running game.
	/// </summary>
	public static List<UnitManager> All
	{
		get
		{
			List<UnitManager> list = new List<UnitManager>();
			foreach (UnitManager um in instances.Values)
			{
				if (um != null)
					list.Add(um);
			}
			return list;
		}
	}

	/// <summary>
	/// Builds the view of a unit from its prefab (a blank object when the art is missing) with the
	/// handlers every unit carries, and registers it.
	/// </summary>
	public static UnitManager Create(SHUnit unit, Transform parent)
	{
		GameObject go = null;
		if (!string.IsNullOrEmpty(unit.Prefab))
		{
			Object prefab = Resources.Load(unit.Prefab);
			if (prefab != null)
				go = Instantiate(prefab) as GameObject;
		}
		if (go == null)
			go = new GameObject();
		go.name = "unit_" + unit.Id;
		go.layer = (int)GameLayers.UnitsLayer;
		go.transform.parent = parent;

		UnitManager um = go.GetComponent<UnitManager>();
		if (um == null)
			um = go.AddComponent<UnitManager>();
		um.Init(unit);
		return um;
	}

	/// <summary>
	/// Forgets every view (a new game starts).
	/// </summary>
	public static void ClearInstances()
	{
		instances.Clear();
		destroyedUnits.Clear();
	}

	/// <summary>
	/// Whether the unit's dead body was removed (DestroyUnit).
	/// </summary>
	public static bool IsDestroyed(GameUnit unit)
	{
		return unit != null && destroyedUnits.Contains(unit.Id);
	}

	/// <summary>
	/// Removes the view of a dead unit from the board for good.
	/// </summary>
	public void DestroyUnit()
	{
		if (unit != null)
		{
			destroyedUnits.Add(unit.Id);
			instances.Remove(unit.Id);
		}
		Destroy(gameObject);
	}

	private void Init(SHUnit unit)
	{
		this.unit = unit;
		instances[unit.Id] = this;

		Animation anim = gameObject.GetComponent<Animation>();
		if (anim == null)
			anim = gameObject.AddComponent<Animation>();
		animator = new Animator(this, anim);
		AddMeleeClips(anim);

		AddHandler<UnitWeaponManager>().Init();
		AddHandler<OverwatchHandler>().Init();
		AddHandler<AutoFireHandler>().Init();
		AddHandler<SoldierMoveHandler>().Init();
		AddHandler<GSMoveHandler>().Init();
		AddHandler<CATMoveHandler>().Init();
		foreach (UnitHitHandler handler in GetComponents<UnitHitHandler>())
			handler.Init(this);

		UpdateUnit(true);
		animator.AnimateIdle(0f);
	}

	/// <summary>
	/// Missing art: the close combat clips AnimationHelper.GetAnimationMelee asks for, blank ones of
	/// the placeholder length, by the unit's close combat weapon type and the "GE" it falls back to.
	/// </summary>
	private void AddMeleeClips(Animation anim)
	{
		SHWeapon weapon = unit.GetCloseWeapon();
		string own = weapon == null ? "GE" : unit.Faction == UnitFaction.Faction1 ? weapon.GetWeaponGroup() : weapon.GetShortName();
		foreach (string type in new[] { "ATT", "DEF", "KILL", "DEATH", "HIT", "DEFWIN", "DEFHIT", "ATTLOSE", "ATTLOSEHIT" })
			foreach (string weaponType in new[] { own, "GE" })
				foreach (string dir in new[] { "FRONT", "BACK", "LEFT", "RIGHT" })
				{
					string name = string.Format("Melee-{0}-{1}-{2}", type, weaponType, dir);
					if (anim[name] == null)
						anim.AddClip(new AnimationClip { name = name }, name);
				}
	}

	private T AddHandler<T>() where T : Component
	{
		T handler = GetComponent<T>();
		if (handler == null)
			handler = gameObject.AddComponent<T>();
		return handler;
	}

	private void Update()
	{
		if (animator != null)
			animator.Update();
	}

	protected void OnDestroy()
	{
		UnitManager um;
		if (unit != null && instances.TryGetValue(unit.Id, out um) && um == this)
			instances.Remove(unit.Id);
	}

	public SHUnit Unit
	{
		get { return unit; }
	}

	/// <summary>
	/// Takes the unit of the same id from a model that replaced the running one (a state received
	/// in an online game); a unit the model does not hold is kept.
	/// </summary>
	public void Rebind(SHModel model)
	{
		if (unit != null && model.GetUnit(unit.Id) != null)
			unit = model.GetUnit(unit.Id);
	}

	public Animator Animator
	{
		get { return animator; }
	}

	public UnitWeaponManager WeaponManager
	{
		get { return GetComponent<UnitWeaponManager>(); }
	}

	public OverwatchHandler OverwatchHandler
	{
		get { return GetComponent<OverwatchHandler>(); }
	}

	public AutoFireHandler AutoFire
	{
		get { return GetComponent<AutoFireHandler>(); }
	}

	public SoldierMoveHandler SoldierMove
	{
		get { return GetComponent<SoldierMoveHandler>(); }
	}

	public GSMoveHandler GSMove
	{
		get { return GetComponent<GSMoveHandler>(); }
	}

	public CATMoveHandler CATMove
	{
		get { return GetComponent<CATMoveHandler>(); }
	}

	/// <summary>
	/// The unit's status display; null when its model has none.
	/// </summary>
	public UnitStatusInfo UnitStatusInfo
	{
		get { return GetComponentInChildren<UnitStatusInfo>(); }
	}

	public Transform POVCamera
	{
		get { return povCamera != null ? povCamera : transform; }
	}

	public Transform CounterTurn
	{
		get { return counterTurn != null ? counterTurn : transform; }
	}

	#region async events

	public IResultEvent AsyncEvent
	{
		get { return asyncEvent; }
	}

	public void SetAsyncEvent(IResultEvent evt)
	{
		asyncEvent = evt;
	}

	public void ResetAsyncEvent()
	{
		asyncEvent = null;
		// the unit's squad button and menu waited for its event (a turn in place is played after the input came back)
		if (StateManager.State == GameStates.UserInput && EvteLio.SpaceHulk.GUI.IngameGUIManager.Instance != null && EvteLio.SpaceHulk.GUI.IngameGUIManager.Instance.IsVisible)
			EvteLio.SpaceHulk.GUI.IngameGUIManager.Instance.UpdateGUI();
	}

	#endregion

	#region state

	/// <summary>
	/// Puts the model where the unit stands and turns it to the unit's facing. A free unit (not on
	/// the board) is moved out of sight. showVisibility also applies the unit's visibility.
	/// </summary>
	public void UpdateUnit(bool showVisibility = true)
	{
		if (unit == null)
			return;
		if (unit.IsFree() || GameManager.Instance == null || GameManager.Instance.Grid.GetTile(unit.SafeTileId) == null)
		{
			transform.position = ViewManager.FarPosition;
		}
		else
		{
			GameManager.Instance.Grid.GetTile(unit.SafeTileId).PoseObject(gameObject);
			SetTurnDirection(unit.Direction);
		}
		if (showVisibility)
			UpdateVisiblity();
		if (WeaponManager != null)
			WeaponManager.UpdateVisualStates(unit);
		if (unit.IsDead())
		{
			animator.Animate = false;
			OnDeathAnimation();
		}
	}

	/// <summary>
	/// Refreshes what shows the unit's selection: the status display and the facing.
	/// </summary>
	public void UpdateUnitOnSelection()
	{
		if (UnitStatusInfo != null)
			UnitStatusInfo.UpdateInfo(unit);
		UpdateAngle();
	}

	/// <summary>
	/// Turns the model to the unit's facing at once.
	/// </summary>
	public void UpdateAngle()
	{
		SetTurnDirection(unit.Direction);
	}

	public void UpdatePosition(SHTileModel tile)
	{
		if (tile == null || GameManager.Instance == null)
			return;
		GridTile gridTile = GameManager.Instance.Grid.GetTile(tile.Id);
		if (gridTile != null)
			gridTile.PoseObject(gameObject);
	}

	/// <summary>
	/// Shows or hides the model by the unit's visibility.
	/// </summary>
	public void UpdateVisiblity()
	{
		SetGenestealerVisibility(unit.Visibility, true);
	}

	/// <summary>
	/// Hidden units are not drawn; visible and noted ones are. animate lets a unit that becomes
	/// visible stand in its idle.
	/// </summary>
	public void SetGenestealerVisibility(UnitVisibility visibility, bool animate)
	{
		bool show = visibility != UnitVisibility.Hidden;
		foreach (Renderer r in GetComponentsInChildren<Renderer>(true))
			r.enabled = show;
		if (show && animate && animator.Animate)
			animator.AnimateIdle();
	}

	/// <summary>
	/// A dead unit's model goes to the dead units layer, so rays and highlights pass it by.
	/// </summary>
	public void OnDeathAnimation()
	{
		foreach (Transform t in GetComponentsInChildren<Transform>(true))
			t.gameObject.layer = (int)GameLayers.DeadUnitsLayer;
		StopOverwatchIndicator();
	}

	/// <summary>
	/// Lets the unit's hit handlers show the hit (blood, explosions); data carries per-hit options.
	/// </summary>
	public void Hit(SHUnit attacker, SHWeapon weapon, Hashtable data = null)
	{
		foreach (UnitHitHandler handler in GetComponents<UnitHitHandler>())
			handler.Hit(attacker, weapon, data);
	}

	/// <summary>
	/// The unit is dead and its death played: its model stays frozen where it fell, a blip (which
	/// leaves no body) disappears.
	/// </summary>
	public void Death()
	{
		animator.Animate = false;
		OnDeathAnimation();
		if (unit.ClassID == UnitClassID.Blip)
			transform.position = ViewManager.FarPosition;
	}

	/// <summary>
	/// Stops the burning effects and every looping effect on the unit.
	/// </summary>
	public void StopEffects()
	{
		DeactivateBurn();
		perceptionPing = false;
	}

	public void ActivateFlameBurn()
	{
		burning = true;
	}

	public void ActivateAcidBurn()
	{
		acidBurning = true;
	}

	public void DeactivateBurn()
	{
		burning = false;
		acidBurning = false;
	}

	/// <summary>
	/// A genestealer boils from the inside for the given seconds, then its burn ends.
	/// </summary>
	public void ActivateBoilGenestealer(float duration)
	{
		ActivateFlameBurn();
		StartCoroutine(StopBurnAfter(duration));
	}

	private IEnumerator StopBurnAfter(float duration)
	{
		yield return new WaitForSeconds(duration);
		DeactivateBurn();
	}

	public void ConfigurePerceptionIndicator(int range)
	{
		perceptionRange = range;
	}

	/// <summary>
	/// Sends one perception ping from the unit (servo skull scanner, perceiving terminators).
	/// </summary>
	public void FirePerceptionPing()
	{
		perceptionPing = true;
	}

	public void StopOverwatchIndicator()
	{
		Transform indicator = transform.Find("OverwatchIndicator");
		if (indicator != null)
			Destroy(indicator.gameObject);
	}

	/// <summary>
	/// The librarian's casting effect: the cast animation at the given speed.
	/// </summary>
	public void PlayLibrarianAttackFX(float speed)
	{
		animator.CrossFade(AnimationActions.Psi, 0, 0.2f, speed);
		animator.AnimateIdleQueued();
	}

	/// <summary>
	/// Closes (true) or opens the field of the melee weapon (power field, lightning claws).
	/// </summary>
	public void CloseWeaponField(bool close)
	{
		foreach (ILOSWeaponFX fx in GetComponentsInChildren<ILOSWeaponFX>(true))
		{
			if (close)
				fx.DeactivateField();
			else
				fx.ActivateField();
		}
	}

	#endregion

	#region turning

	/// <summary>
	/// World yaw of a facing: north is +z, east +x.
	/// </summary>
	public static float DirectionToYaw(UnitDirections direction)
	{
		return ViewHelper.GetViewAngle(TileModel.GetDirectionAngle(direction));
	}

	public void SetTurnDirection(UnitDirections direction)
	{
		if (direction == UnitDirections.None)
			return;
		transform.rotation = Quaternion.Euler(0, DirectionToYaw(direction), 0);
	}

	/// <summary>
	/// The centre of the tile next to the unit in the direction.
	/// </summary>
	public Vector3 GetPosInDirection(UnitDirections direction)
	{
		float scale = GameManager.Instance != null ? GameManager.Instance.Grid.scale : 2.0f;
		return transform.position + Quaternion.Euler(0, DirectionToYaw(direction), 0) * Vector3.forward * scale;
	}

	/// <summary>
	/// Turns the unit in place to the direction, playing the turn animation.
	/// </summary>
	public IEnumerator TurnCoroutine(TurnType turnType, UnitDirections direction)
	{
		AnimationActions action = AnimationActions.Turn_Left;
		if (turnType == TurnType.Right)
			action = AnimationActions.Turn_Right;
		else if (turnType == TurnType.Turn180)
			action = AnimationActions.Turn_180;
		animator.CrossFade(action, 0, 0.2f, 1f);
		yield return StartCoroutine(RotateTo(Quaternion.Euler(0, DirectionToYaw(direction), 0)));
		SetTurnDirection(direction);
		animator.AnimateIdle();
		animator.SkipDefaultIdle();
	}

	private IEnumerator RotateTo(Quaternion target)
	{
		while (Quaternion.Angle(transform.rotation, target) > 0.5f)
		{
			transform.rotation = Quaternion.RotateTowards(transform.rotation, target, TurnSpeed * Time.deltaTime);
			yield return null;
		}
		transform.rotation = target;
	}

	/// <summary>
	/// Starts turning the unit smoothly toward the point; an earlier smooth turn stops.
	/// </summary>
	public void SmoothLookAt(Vector3 position)
	{
		StopSmoothLook();
		smoothLook = StartCoroutine(SmoothLookCoroutine(position, smoothLookDamping));
	}

	public void StopSmoothLook()
	{
		if (smoothLook != null)
			StopCoroutine(smoothLook);
		smoothLook = null;
	}

	/// <summary>
	/// Turns the unit toward the point, damping the remaining angle each frame; ends when it faces
	/// the point.
	/// </summary>
	public IEnumerator SmoothLookCoroutine(Vector3 position, float damping)
	{
		// one look at a time: a new look ends the one running (SmoothLookAt's), as two would pull the unit each their way
		StopSmoothLook();
		Vector3 dir = position - transform.position;
		dir.y = 0;
		if (dir.sqrMagnitude < 0.0001f)
			yield break;
		Quaternion target = Quaternion.LookRotation(dir);
		while (Quaternion.Angle(transform.rotation, target) > 1.0f)
		{
			transform.rotation = Quaternion.Slerp(transform.rotation, target, Mathf.Clamp01(damping * Time.deltaTime));
			yield return null;
		}
		transform.rotation = target;
	}

	/// <summary>
	/// Turns the whole unit toward the target tile before an attack.
	/// </summary>
	public IEnumerator SmoothTurnBeforeAttack(SHTileModel targetTile)
	{
		if (targetTile == null || targetTile.View == null)
			yield break;
		yield return StartCoroutine(SmoothLookCoroutine(targetTile.View.GetObjectPosition(), smoothLookDamping));
	}

	/// <summary>
	/// Turns the whole unit back to its facing after an attack.
	/// </summary>
	public IEnumerator SmoothTurnAfterAttack()
	{
		yield return StartCoroutine(RotateTo(Quaternion.Euler(0, DirectionToYaw(unit.Direction), 0)));
	}

	/// <summary>
	/// Turns the upper body toward the target tile before an attack; the legs keep the facing.
	/// </summary>
	public IEnumerator SmoothUpperbodyTurnBeforeAttack(SHTileModel targetTile)
	{
		if (targetTile == null || targetTile.View == null)
			yield break;
		yield return StartCoroutine(SmoothUpperbodyTurnBeforeAttackSync(targetTile.View.GetObjectPosition()));
	}

	public IEnumerator SmoothUpperbodyTurnBeforeAttackSync(Vector3 position)
	{
		Vector3 dir = position - transform.position;
		dir.y = 0;
		if (dir.sqrMagnitude < 0.0001f)
			yield break;
		Quaternion target = Quaternion.Inverse(transform.rotation) * Quaternion.LookRotation(dir);
		yield return StartCoroutine(TurnUpperBody(target));
	}

	public IEnumerator SmoothUpperbodyTurnAfterAttack()
	{
		yield return StartCoroutine(TurnUpperBody(Quaternion.identity));
	}

	private IEnumerator TurnUpperBody(Quaternion target)
	{
		while (Quaternion.Angle(upperBodyRotation, target) > 1.0f)
		{
			upperBodyRotation = Quaternion.Slerp(upperBodyRotation, target, Mathf.Clamp01(smoothLookDamping * Time.deltaTime));
			UpdateUpperbodyRotation();
			yield return null;
		}
		upperBodyRotation = target;
		UpdateUpperbodyRotation();
	}

	/// <summary>
	/// Applies the upper body's turn against the legs to its bone.
	/// </summary>
	public void UpdateUpperbodyRotation()
	{
		if (upperBody != null)
			upperBody.localRotation = upperBodyRotation;
	}

	#endregion

	#region moves

	/// <summary>
	/// The walk clip the soldier plays next, and the direction it walks in (for its root offset).
	/// </summary>
	public void SetNextAnimationName(string animationName)
	{
		nextAnimationName = animationName;
	}

	public void SetNextAnimationForwardNormal(Vector3 forward)
	{
		nextAnimationForward = forward;
	}

	public void ResetNextAnimationOffsets()
	{
		nextAnimationName = null;
		nextAnimationForward = Vector3.forward;
	}

	/// <summary>
	/// One tile sideways (right or left), keeping the facing.
	/// </summary>
	public IEnumerator SideStepCoroutine(bool right, float speed)
	{
		AnimationState state = animator.CrossFade(right ? AnimationActions.Step_Right : AnimationActions.Step_Left, 0, 0.2f, speed);
		yield return StartCoroutine(MoveBy((right ? transform.right : -transform.right) * GetGrid().scale, state.length / Mathf.Max(speed, 0.01f)));
	}

	/// <summary>
	/// One tile diagonally backwards to the right or left, keeping the facing.
	/// </summary>
	public IEnumerator BackSideStepCoroutine(bool right, float speed)
	{
		AnimationState state = animator.CrossFade(right ? AnimationActions.Walk_Back_Right : AnimationActions.Walk_Back_Left, 0, 0.2f, speed);
		Vector3 offset = ((right ? transform.right : -transform.right) - transform.forward) * GetGrid().scale;
		yield return StartCoroutine(MoveBy(offset, state.length / Mathf.Max(speed, 0.01f)));
	}

	/// <summary>
	/// One tile backwards, keeping the facing.
	/// </summary>
	public IEnumerator BackStepCoroutine(float speed)
	{
		AnimationState state = animator.CrossFade(AnimationActions.Walk_Back, 0, 0.2f, speed);
		yield return StartCoroutine(MoveBy(-transform.forward * GetGrid().scale, state.length / Mathf.Max(speed, 0.01f)));
	}

	private global::Grid GetGrid()
	{
		return GameManager.Instance.Grid;
	}

	private IEnumerator MoveBy(Vector3 offset, float duration)
	{
		Vector3 start = transform.position;
		Vector3 end = start + offset;
		float t = 0;
		while (t < duration)
		{
			t += Time.deltaTime;
			transform.position = Vector3.Lerp(start, end, Mathf.Clamp01(t / duration));
			yield return null;
		}
		transform.position = end;
	}

	#endregion
}
