using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;

/// <summary>
/// The weapon models a unit carries (UnitManager.WeaponManager): one object per weapon item,
/// mounted on the hand nodes of the unit's model, with the weapon's effect component (its
/// "XXWeaponFX", XX being the kit's short name) that the event subviews drive.
/// </summary>
public class UnitWeaponManager : MonoBehaviour
{
	public static readonly string RightHandMountNode = "RightHandMountNode";
	public static readonly string LeftHandMountNode = "LeftHandMountNode";
	public static readonly string TopMountNode = "TopMountNode";

	private readonly Dictionary<SHWeapon, GameObject> weapons = new Dictionary<SHWeapon, GameObject>();

	// flesh hooks that were stretched to a target by EnableFleshHook
	private readonly List<GameObject> dynamicFleshHooks = new List<GameObject>();

	/// <summary>
	/// Mounts the weapons of the unit the UnitManager on this object shows: hand 0 right, hand 1
	/// left, any other item on top.
	/// </summary>
	public void Init()
	{
		UnitManager um = GetComponent<UnitManager>();
		if (um == null || um.Unit == null)
			return;
		SHUnit unit = um.Unit;
		UnitChapter chapter = SHModel.Instance != null ? SHModel.Instance.Chapter : UnitChapter.None;
		foreach (SHWeapon weapon in unit.GetItems<SHWeapon>())
		{
			if (weapons.ContainsKey(weapon))
				continue;
			string node = TopMountNode;
			if (weapon == unit.GetWeapon(0))
				node = RightHandMountNode;
			else if (weapon == unit.GetWeapon(1))
				node = LeftHandMountNode;
			Transform mount = FindChildRecursively(transform, node);
			GameObject go = InstantiateWeaponPrefab(weapon.Id, mount != null ? mount : transform, chapter);
			if (go != null)
				weapons[weapon] = go;
		}
	}

	/// <summary>
	/// The model of the weapon kit under the mount node: the chapter's own prefab when the kit
	/// has one, else "Weapons/&lt;id&gt;" (a blank object when the art is missing). The model
	/// gets the kit's effect component when its prefab lacks one. Null for an unknown kit.
	/// </summary>
	public static GameObject InstantiateWeaponPrefab(string weaponId, Transform mountNode, UnitChapter chapter)
	{
		WeaponKit kit = WeaponKitsLoader.Instance.GetWeaponKit(weaponId);
		if (kit == null)
			return null;

		string prefabName;
		if (kit.AdditionalPrefabs == null || !kit.AdditionalPrefabs.TryGetValue(chapter, out prefabName))
			prefabName = kit.Id;

		GameObject go = null;
		UnityEngine.Object prefab = Resources.Load("Weapons/" + prefabName);
		if (prefab != null)
			go = Instantiate(prefab) as GameObject;
		if (go == null)
			go = new GameObject();
		go.name = kit.Id;
		go.transform.parent = mountNode;
		go.transform.localPosition = Vector3.zero;
		go.transform.localRotation = Quaternion.identity;

		Type fxType = string.IsNullOrEmpty(kit.ShortName) ? null : Type.GetType(kit.ShortName + "WeaponFX");
		if (fxType != null && typeof(Component).IsAssignableFrom(fxType) && go.GetComponentInChildren(fxType) == null)
		{
			bool active = go.activeSelf;
			go.SetActive(false); // its Awake waits until the placeholder is bound, as a prefab's would
			Component fx = go.AddComponent(fxType);
			if (prefab == null)
				BindBlanks(fx);
			go.SetActive(active);
		}
		return go;
	}

	/// <summary>
	/// Missing art: the placeholder carries what its effect binds, as the prefab would: its spawn
	/// points are the placeholder itself, its templates (held inactive) blank objects with the
	/// component asked for (bound the same way) and the Animator the sub effects drive, its lists
	/// empty.
	/// </summary>
	private static void BindBlanks(Component fx)
	{
		GameObject holder = null;
		for (Type t = fx.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				Type ft = f.FieldType;
				if (f.GetValue(fx) != null || !f.IsPublic && !f.IsDefined(typeof(SerializeField), false))
					continue;
				if (ft == typeof(Transform))
					f.SetValue(fx, fx.transform);
				else if (ft == typeof(GameObject) || typeof(Component).IsAssignableFrom(ft))
				{
					if (holder == null)
					{
						holder = new GameObject("Templates");
						holder.transform.parent = fx.transform;
						holder.SetActive(false);
					}
					GameObject template = new GameObject(f.Name);
					template.transform.parent = holder.transform;
					Animator animator = template.AddComponent<Animator>();
					Component bound = ft == typeof(GameObject) || ft == typeof(Animator) ? animator : template.AddComponent(ft);
					f.SetValue(fx, ft == typeof(GameObject) ? template : (object)bound);
					// a sub effect's template carries what it binds in turn
					if (bound is MonoBehaviour)
						BindBlanks(bound);
				}
				else if (typeof(IList).IsAssignableFrom(ft) && !ft.IsArray)
					f.SetValue(fx, Activator.CreateInstance(ft));
			}
	}

	/// <summary>
	/// The effect component of the given type on the weapon's model; null when the unit does not
	/// carry the weapon or its model has no such component.
	/// </summary>
	public T GetWeaponFX<T>(SHWeapon weapon) where T : Component
	{
		GameObject go = GetWeaponObject(weapon);
		return go != null ? go.GetComponentInChildren<T>(true) : null;
	}

	/// <summary>
	/// Every effect component of the type on the weapon's model (both claws of a pair).
	/// </summary>
	public List<T> GetAllWeaponFX<T>(SHWeapon weapon) where T : Component
	{
		GameObject go = GetWeaponObject(weapon);
		return go != null ? new List<T>(go.GetComponentsInChildren<T>(true)) : new List<T>();
	}

	public GameObject GetWeaponObject(SHWeapon weapon)
	{
		if (weapon == null)
			return null;
		GameObject go;
		if (weapons.TryGetValue(weapon, out go))
			return go;
		// the item may be a copy of the one mounted (a loaded game): match it by id
		foreach (KeyValuePair<SHWeapon, GameObject> pair in weapons)
		{
			if (pair.Key.Id == weapon.Id)
				return pair.Value;
		}
		return null;
	}

	/// <summary>
	/// Lets each weapon model show the state of its weapon (overheating, spinning on overwatch).
	/// </summary>
	public void UpdateVisualStates(SHUnit unit)
	{
		foreach (KeyValuePair<SHWeapon, GameObject> pair in weapons)
		{
			if (pair.Value == null)
				continue;
			foreach (IWeaponVisualState state in pair.Value.GetComponentsInChildren<IWeaponVisualState>(true))
				state.UpdateState(unit, pair.Key);
		}
	}

	/// <summary>
	/// Shoots the flesh hooks hookDistance tiles forward; a hit keeps them stretched to the target
	/// until DisableDynamicFleshHooks.
	/// </summary>
	public void EnableFleshHook(int hookDistance, bool hit)
	{
		float scale = GameManager.Instance != null ? GameManager.Instance.Grid.scale : 2.0f;
		GameObject hook = new GameObject("FleshHook");
		hook.transform.parent = transform;
		hook.transform.localPosition = Vector3.zero;
		hook.transform.localRotation = Quaternion.identity;
		hook.transform.localScale = new Vector3(1, 1, Mathf.Max(hookDistance, 0) * scale);
		if (hit)
			dynamicFleshHooks.Add(hook);
		else
			Destroy(hook, 0.5f);
	}

	public void DisableDynamicFleshHooks()
	{
		foreach (GameObject hook in dynamicFleshHooks)
		{
			if (hook != null)
				Destroy(hook);
		}
		dynamicFleshHooks.Clear();
	}

	private static Transform FindChildRecursively(Transform parent, string name)
	{
		foreach (Transform child in parent)
		{
			if (child.name == name)
				return child;
			Transform found = FindChildRecursively(child, name);
			if (found != null)
				return found;
		}
		return null;
	}
}
