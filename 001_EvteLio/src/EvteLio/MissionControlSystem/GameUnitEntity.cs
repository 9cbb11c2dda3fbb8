/*
 * Presents a game unit as a tree of named child entities: status flags plus two weapon subtrees,
 * each holding a type and four numeric values. On the unique-id path, GameInit attaches getter and
 * setter delegates so those values are read from, and written to, the live SHUnit whenever they
 * are accessed. The editor-unit path only builds the tree and records the two weapon type names.
 * Init must run before GameInit, because GameInit looks up the children Init creates. The setters
 * treat any value within float.Epsilon of zero as false.
 */
using System;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;
using EvteLio.TXEditor.Units;

namespace EvteLio.MissionControlSystem
{
	public class GameUnitEntity : Entity
	{
		#region Fields

		/// <summary>
		/// -1 means the unique id has not been resolved yet; the Unit getter stores the numeric id
		/// after the first successful lookup.
		/// </summary>
		private int unitID = -1;
		private string uniqueId = string.Empty;

		#endregion
		#region Init

		public GameUnitEntity(UnitSHID shid, string uniqueId)
			: base(uniqueId)
	        {
			this.uniqueId = uniqueId;
			// Init has to come first, since GameInit assigns delegates on the children Init adds.
			Init();
			GameInit(shid);
		}

		public GameUnitEntity(Unit unit)
			: base(unit.UniqueId)
		{
			EditorUnit = unit;
			Init();
			// The weapon's Type node gets one child entity whose name is the editor weapon value's
			// string form.
			Weapon1.GetChild("Type").AddChild(new Entity(EditorUnit.Weapon1.ToString()));
			Weapon2.GetChild("Type").AddChild(new Entity(EditorUnit.Weapon2.ToString()));
		}

		#endregion
		#region Properties

		public PlayerUnit PlayerUnit { get; private set; }

		/// <summary>
		/// The first access searches by unique id and caches the numeric id, so later accesses use
		/// the cheaper id lookup. If the search fails, it logs and returns null without caching, so
		/// the next access searches again.
		/// </summary>
		public SHUnit Unit
		{
			get
			{
				if (unitID < 0) {
					SHUnit unit = SHModel.Instance.GetUnitByUniqueId(uniqueId);
					if (unit == null) {
						UnityEngine.Debug.LogError("FATAL: Cannot find unit by unique id " + uniqueId);
						return null;
					}
					unitID = unit.Id;
					return unit;
				}
				return SHModel.Instance.GetUnit(unitID);
			}
		}

		public Unit EditorUnit { get; set; }

		#endregion
		#region Setters

		public float setIsAlive(EntityValue sender, float value)
		{
			// Only zero acts: it kills the unit. A nonzero value makes no call, so setting IsAlive
			// to 1 does not revive a dead unit.
			if (UnityEngine.Mathf.Abs(value) <= float.Epsilon) {
				Unit.KillUnit();
			}
			return value;
		}
				
		/// <summary>
		/// Acts only on a state change: zero hibernates a conscious unit, and nonzero revives an
		/// unconscious one. Any other combination makes no call.
		/// </summary>
		public float SetConscious(EntityValue sender, float value)
		{
			if (UnityEngine.Mathf.Abs(value) <= float.Epsilon) {
				if(Unit.Conscious) {
					Unit.Hibernate();
				}
			} else {
				if (Unit.Unconscious) {
					Unit.Revive(false);
				}
			}
			return value;
		}
				
		/// <summary>
		/// Zero wakes a dormant unit, and nonzero puts an awake unit to sleep. As with
		/// SetConscious, a unit already in the requested state is left alone.
		/// </summary>
		public float SetDormant(EntityValue sender, float value)
		{
			if (UnityEngine.Mathf.Abs(value) <= float.Epsilon) {
				if (Unit.Dormant) {
					Unit.SetWake();
				}
			} else {
				if (!Unit.Dormant) {
					Unit.SetDormant();
				}
			}
			return value;
		}
		#endregion
		#region Private

		private void GameInit(UnitSHID shid)
		{
			// Without a model, no delegates are bound, and every flag keeps its plain stored
			// value.
			if (SHModel.Instance == null) {
				return;
			}
			PlayerUnit = UnitsLoader.Instance.PlayerUnits[shid];
			IsAlive.CustomValueGet = GetIsAlive;
			IsAlive.CustomValueSet = setIsAlive;
			IsAlive.IsSerializable = false;
			IsSelected.CustomValueGet = GetIsSelected;
			IsSelected.IsSerializable = false;
			IsConscious.CustomValueGet = GetIsConscious;
			IsConscious.CustomValueSet = SetConscious;
			IsDormant.CustomValueGet = GetIsDormant;
			IsDormant.CustomValueSet = SetDormant;
			HasExited.CustomValueGet = GetHasExited;
			HasExited.CustomValueSet = SetHasExited;


			// Units of class Object stop here, so HasObject and both weapon subtrees keep plain
			// values with no delegates.
			if (PlayerUnit.ClassID == UnitClassID.Object) {
				return;
			}

			HasObject.CustomValueGet = GetHasObject;
			HasObject.IsSerializable = false;

			EntityValue val = null;
			// A weapon slot is bound only when its kit id is neither null nor empty. Otherwise
			// that subtree stays unbound.
			if (PlayerUnit.WeaponKitId1 != null && PlayerUnit.WeaponKitId1 != string.Empty) {
				Weapon1.GetChild("Type").AddChild(new Entity(PlayerUnit.WeaponKit1.Id));

				// The cast relies on Init having added these children as EntityValue under exactly
				// these names.
				val = (EntityValue)Weapon1.GetChild("TotalAmmoLeft");
				val.CustomValueGet = GetWeapon1TotalAmmoLeft;
				val.IsSerializable = false;

				val = (EntityValue)Weapon1.GetChild("ReloadsLeft");
				val.CustomValueGet = GetWeapon1ReloadsLeft;
				val.CustomValueSet = SetWeapon1ReloadsLeft;
				val.IsSerializable = false;

				val = (EntityValue)Weapon1.GetChild("LoadedAmmo");
				val.CustomValueGet = GetWeapon1LoadedAmmo;
				val.CustomValueSet = SetWeapon1LoadedAmmo;
				val.IsSerializable = false;

				val = (EntityValue)Weapon1.GetChild("Heat");
				val.CustomValueGet = GetWeapon1Heat;
				val.IsSerializable = false;
			}
			
			if (PlayerUnit.WeaponKitId2 != null && PlayerUnit.WeaponKitId2 != string.Empty) {
				Weapon2.GetChild("Type").AddChild(new Entity(PlayerUnit.WeaponKit2.Id));
				
				val = (EntityValue)Weapon2.GetChild("TotalAmmoLeft");
				val.CustomValueGet = GetWeapon2TotalAmmoLeft;
				val.IsSerializable = false;
				
				val = (EntityValue)Weapon2.GetChild("ReloadsLeft");
				val.CustomValueGet = GetWeapon2ReloadsLeft;
				val.CustomValueSet = SetWeapon2ReloadsLeft;
				val.IsSerializable = false;
				
				val = (EntityValue)Weapon2.GetChild("LoadedAmmo");
				val.CustomValueGet = GetWeapon2LoadedAmmo;
				val.CustomValueSet = SetWeapon2LoadedAmmo;
				val.IsSerializable = false;

				val = (EntityValue)Weapon2.GetChild("Heat");
				val.CustomValueGet = GetWeapon2Heat;
				val.IsSerializable = false;
			}
		}
		
		private void Init()
		{
			// IsAlive is marked non-serializable here as well as in GameInit, so it is covered on
			// the editor path, which never calls GameInit.
			IsAlive = (BoolEntity)AddChild(new BoolEntity("IsAlive"));
			IsAlive.IsSerializable = false;
			IsSelected = (BoolEntity)AddChild(new BoolEntity("IsSelected"));
			IsConscious = (BoolEntity)AddChild(new BoolEntity("IsConscious", true));
			IsDormant = (BoolEntity)AddChild(new BoolEntity("IsDormant", true));
			HasExited = (BoolEntity)AddChild(new BoolEntity("HasExited", false));
			HasObject = (BoolEntity)AddChild(new BoolEntity("HasObject", false));
			
			// Both weapon subtrees have the same five children. Their names must match the ones
			// GameInit passes to GetChild.
			Weapon1 = (Entity)AddChild(new Entity("Weapon1"));
			Weapon1.AddChild(new Entity("Type"));
			Weapon1.AddChild(new EntityValue("TotalAmmoLeft"));
			Weapon1.AddChild(new EntityValue("ReloadsLeft"));
			Weapon1.AddChild(new EntityValue("LoadedAmmo"));
			Weapon1.AddChild(new EntityValue("Heat"));
			
			Weapon2 = (Entity)AddChild(new Entity("Weapon2"));
			Weapon2.AddChild(new Entity("Type"));
			Weapon2.AddChild(new EntityValue("TotalAmmoLeft"));
			Weapon2.AddChild(new EntityValue("ReloadsLeft"));
			Weapon2.AddChild(new EntityValue("LoadedAmmo"));
			Weapon2.AddChild(new EntityValue("Heat"));
		}

		#endregion

		/// <summary>
		/// Returns -1 until the Unit property has resolved the unit at least once.
		/// </summary>
		public int GetUnitId()
		{
			return unitID;
		}

		#region Properties

		public BoolEntity IsAlive { get; private set; }
		public BoolEntity IsSelected { get; private set; }
		public Entity Weapon1 { get; private set; }
		public Entity Weapon2 { get; private set; }
		public BoolEntity IsConscious { get; private set; }
		public BoolEntity IsDormant { get; private set; }
		public BoolEntity HasExited { get; private set; }
		public BoolEntity HasObject { get; private set; }

		/// <summary>
		/// When the unit cannot be found, this reports alive (1), while the other getters report 0.
		/// </summary>
		private float GetIsAlive(EntityValue sender)
		{
			if (Unit == null) {
				return 1;
			}
			return Unit.IsDead() ? 0 : 1;
		}

		private float GetIsSelected(EntityValue sender)
		{
			if (Unit == null) {
				return 0;
			}
			// Compares the current turn's unit with this entity's unit by reference.
			SHUnit current = SHTurnController.Instance.GetCurrentUnit ();
			return current == Unit ? 1 : 0;
		}

		private float GetIsConscious(EntityValue sender)
		{
			if (Unit == null) {
				return 0;
			}
			return Unit.Conscious ? 1 : 0;
		}

		private float GetIsDormant(EntityValue sender)
		{
			if (Unit == null) {
				return 0;
			}
			return Unit.Dormant ? 1 : 0;
		}

		private float GetHasExited(EntityValue sender)
		{
			if (Unit == null) {
				return 0;
			}
			return Unit.ExitedMap ? 1 : 0;
		}
		
		/// <summary>
		/// Only a nonzero value triggers Exit; writing zero makes no call.
		/// </summary>
		private float SetHasExited(EntityValue sender, float value)
		{
			if (UnityEngine.Mathf.Abs(value) > float.Epsilon) {
				Unit.Exit ();
			}
			return value;
		}
		
		private float GetHasObject(EntityValue sender)
		{
			if (Unit == null) {
				return 0;
			}
			return Unit.HasObject() ? 1 : 0;
		}
		
		/// <summary>
		/// Weapon1 reads weapon index 0 on the unit, and Weapon2 reads index 1.
		/// </summary>
		private float GetWeapon1TotalAmmoLeft(EntityValue sender)
		{
			if (Unit == null) {
				return 0;
			}
			return Unit.GetWeapon(0).GetTotalAmmoLeft();
		}
		
		private float GetWeapon1ReloadsLeft(EntityValue sender)
		{
			if (Unit == null) {
				return 0;
			}
			return Unit.GetWeapon(0).RemainClips;
		}
		
		/// <summary>
		/// The int cast truncates toward zero, so 2.7 becomes 2 clips. The method returns 0
		/// whatever value was written.
		/// </summary>
		private float SetWeapon1ReloadsLeft(EntityValue sender, float value)
		{
			if (Unit == null) {
				return 0;
			}
			Unit.GetWeapon(0).RemainClips = (int)value;
			return 0;
		}
		
		private float GetWeapon1LoadedAmmo(EntityValue sender)
		{
			if (Unit == null) {
				return 0;
			}
			return Unit.GetWeapon(0).LoadedAmmo;
		}
		
		/// <summary>
		/// Same pattern as the reloads setter: for example, 5.9 stores 5 loaded rounds, and 0 is
		/// returned.
		/// </summary>
		private float SetWeapon1LoadedAmmo(EntityValue sender, float value)
		{
			if (Unit == null) {
				return 0;
			}
			Unit.GetWeapon(0).LoadedAmmo = (int)value;
			return 0;
		}

		private float GetWeapon1Heat(EntityValue sender)
		{
			if (Unit == null) {
				return 0;
			}
			return Unit.GetWeapon(0).Heat;
		}

		/// <summary>
		/// The Weapon2 accessors mirror the Weapon1 ones exactly, using weapon index 1.
		/// </summary>
		private float GetWeapon2TotalAmmoLeft(EntityValue sender)
		{
			if (Unit == null) {
				return 0;
			}
			return Unit.GetWeapon(1).GetTotalAmmoLeft();
		}
		
		private float GetWeapon2ReloadsLeft(EntityValue sender)
		{
			if (Unit == null) {
				return 0;
			}
			return Unit.GetWeapon(1).RemainClips;
		}
		
		private float SetWeapon2ReloadsLeft(EntityValue sender, float value)
		{
			if (Unit == null) {
				return 0;
			}
			Unit.GetWeapon(1).RemainClips = (int)value;
			return 0;
		}
		
		private float GetWeapon2LoadedAmmo(EntityValue sender)
		{
			if (Unit == null) {
				return 0;
			}
			return Unit.GetWeapon(1).LoadedAmmo;
		}
		
		/// <summary>
		/// Truncates the value to an int before storing it on weapon index 1, then returns 0.
		/// </summary>
		private float SetWeapon2LoadedAmmo(EntityValue sender, float value)
		{
			if (Unit == null) {
				return 0;
			}
			Unit.GetWeapon(1).LoadedAmmo = (int)value;
			return 0;
		}

		private float GetWeapon2Heat(EntityValue sender)
		{
			if (Unit == null) {
				return 0;
			}
			return Unit.GetWeapon(1).Heat;
		}
		#endregion
	}
}
