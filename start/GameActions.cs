// The game scene's unit radial menu (IngameGUIManager.unitRadialMenu) and the mission scenes the level files name: the
// scene each level's Scene prefab loads additively (SceneLoader), with its root's LevelSetupData and the doors whose views
// the door events look up by the level's door ids.
using System.Collections.Generic;
using EvteLio.SpaceHulk.GUI;
using UnityEngine;

public static partial class GameScenes
{
	/// <summary>The squad buttons' status icons; the radial menu around the selected marine: attack, overwatch, equipment, psi and special (ActionButtonClicked
	/// by name), the sub-menu's slots "0".."4" (ExpandedActionButtonClicked), the interact, revive, pass object and action zone
	/// buttons beside it, its backgrounds, tooltip and AP bar.</summary>
	static void ActionsHud(GameObject hud, IngameGUIManager gui)
	{
		// the squad buttons' status icon (overwatch, guard, ...) template, an active child of the inactive templates holder
		GameObject icon = Child(gui.transform.Find("Templates"), "StatusIcon", typeof(UISprite));
		foreach (TerminatorUnitMenuButton button in hud.GetComponentsInChildren<TerminatorUnitMenuButton>(true)) Set(button, "statusIconPrefab", icon);
		// the stats screen's skill and status item template (its icon)
		StatHudItem stat = Child(gui.transform.Find("Templates"), "StatHudItem", typeof(BoxCollider), typeof(MenuButton), typeof(StatHudItem)).GetComponent<StatHudItem>();
		Set(stat, "statIcon", Child(stat, "statIcon", typeof(UISprite)).GetComponent<UISprite>());
		foreach (string e in new[] { "onHover", "onLeave" }) Set(stat.GetComponent<MenuButton>(), e, new ForwardEvent());
		Set(hud.GetComponentInChildren<UnitStatsScreenIngame>(true), "statHudItemPrefab", stat);

		UnitRadialMenu menu = Child(hud, "UnitRadialMenu", typeof(UnitRadialMenu)).GetComponent<UnitRadialMenu>();
		foreach (string[] b in new[] { new[] { "attackButton", "Attack" }, new[] { "overwatchButton", "Overwatch" }, new[] { "equipmentButton", "Equipment" },
			new[] { "psiButton", "PSI" }, new[] { "specialButton", "Special" } })
			Set(menu, b[0], RadialButton(menu, b[1], "ActionButtonClicked"));
		var expanded = new List<ActionButton>();
		for (int i = 0; i < 5; i++) expanded.Add(RadialButton(menu, i.ToString(), "ExpandedActionButtonClicked"));
		Set(menu, "expandedMenuButtons", expanded);
		foreach (string[] b in new[] { new[] { "interactButton", "Interact", "OnInteractPressed" }, new[] { "reviveButton", "Revive", "OnRevivePressed" },
			new[] { "passObjectButton", "PassObject", "OnPassObjectPressed" }, new[] { "actionZoneButton", "ActionZone", "OnActionZonePressed" } })
			Set(menu, b[0], RadialButton(menu, b[1], b[2]));
		foreach (string name in new[] { "leftButtonBackground", "rightButtonBackground", "expandedMenuBackground", "tooltipObject" }) Set(menu, name, Child(menu, name));
		ApBarHandler ap = Child(menu, "apBarHandler", typeof(ApBarHandler)).GetComponent<ApBarHandler>();
		Set(ap, "apNumber", Label(ap, "apNumber", null));
		Set(menu, "apBarHandler", ap);
		Set(gui, "unitRadialMenu", menu);
		menu.gameObject.SetActive(false);
	}

	static ActionButton RadialButton(Component menu, string name, string function)
	{
		ActionButton button = Child(menu, name, typeof(BoxCollider), typeof(ActionButton)).GetComponent<ActionButton>();
		button.onReleased = new ForwardEvent { Target = menu.gameObject, FunctionName = function };
		button.Visible = false;
		return button;
	}

	/// <summary>Mission 1's own scene (its art, loaded additively under the game by SceneManager.LoadSceneAsync; once it is in, the
	/// level's camera bounds are set): the level's root, and its door Door1 (tile 26) with the door's mesh, animation, status icon and effects.</summary>
	static void Mission1()
	{
		Door(MissionRoot("SinOfDamnation_Mission1"), "Door1");
	}

	/// <summary>A mission scene's root with LevelSetupData and its effects holder (the whole scene of a level without doors).</summary>
	static GameObject MissionRoot(string name)
	{
		GameObject root = new GameObject(name, typeof(LevelSetupData));
		root.GetComponent<LevelSetupData>().vfx = Child(root, "vfx");
		return root;
	}

	static void Door(GameObject root, string id)
	{
		GameObject door = Child(root, id, typeof(Animation), typeof(DoorComp));
		DoorComp comp = door.GetComponent<DoorComp>();
		comp.ID = id;
		comp.doorAnimation = door.GetComponent<Animation>();
		foreach (string clip in new[] { "DoorOpenAnim", "DoorJammedAnim", "DoorDestroyAnim" }) comp.doorAnimation.AddClip(new AnimationClip { name = clip }, clip);
		Child(door, "Door_01", typeof(MeshRenderer));
		comp.statusObject = Child(door, "statusObject", typeof(MeshRenderer));
		// the door's jam sparks, and its destruction effect's prefab (an active child of an inactive holder): particle systems both
		comp.jammedFX = Child(door, "jammedFX", typeof(ParticleSystem));
		GameObject templates = Child(door, "Templates");
		comp.destroyedFX = Child(templates, "DoorDestroyedFX", typeof(ParticleSystem));
		templates.SetActive(false);
	}
}
