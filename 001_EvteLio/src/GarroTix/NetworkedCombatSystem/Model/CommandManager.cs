/*
 * Maps typed console command words to handlers that flip cheat flags on the shared model, toggle
 * debug and GUI state, place units through a placement action view, and print help. The
 * constructor fills two dictionaries once: one maps a lowercase command word to its handler, and
 * the other holds optional help text under the same keys. Execute splits an input line on spaces
 * and lowercases only the first token to find the handler. It passes the whole token array,
 * command word included, so each handler reads its own arguments from index 1 onward. Several
 * handlers refuse to run unless the game is in the UserInput state.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Sfs2X.Requests;
using Sfs2X.Entities;

using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;
using EvteLio.MissionControlSystem;
using EvteLio.SpaceHulk;
using EvteLio.SpaceHulk.Multiplayer;
using EvteLio.SpaceHulk.GUI;

using GarroTix.Core;
using GarroTix.NetworkedCombatSystem.GameActions;

namespace GarroTix.NetworkedCombatSystem.Model
{
	public class CommandManager
	{
		/// <summary>
		/// Handlers receive the full token array, where index 0 is the command word itself.
		/// </summary>
		delegate void CommandDelegate(string[] arguments);
		
		/// <summary>
		/// Keys must be lowercase because Execute lowercases the typed word before lookup, so a key
		/// containing an uppercase letter could never be reached.
		/// </summary>
		Dictionary<String, CommandDelegate> commands;
		/// <summary>
		/// Help text for the help command, which prints an entry only while enumerating commands,
		/// so a key missing from commands is never shown.
		/// </summary>
		Dictionary<string, string> documentation;
		
		public CommandManager ()
		{
			Init();
		}
		
		/// <summary>
		/// Entries are assigned through the indexer, so a repeated key silently replaces the
		/// earlier handler instead of throwing.
		/// </summary>
		void Init ()
		{
			commands = new Dictionary<string, CommandDelegate>();
			documentation = new Dictionary<string, string>();
			
			commands["closewin_enable"] = delegate(string[] arguments){
				// Enable closewin cheat
				SHModel.Instance.Cheats.CloseWin = true;
				Debug.LW("Marines will always win close attacks !");
			};
			commands["closewin_disable"] = delegate(string[] arguments) {
				SHModel.Instance.Cheats.CloseWin = false;
				Debug.LW("Close attacks are now normal");
			};
			
			commands["fullammo"] = delegate(string[] arguments) {
				// Reloads the current unit's ranged weapon through a ReloadAction flagged as a
				// cheat, so the reload still goes through the normal action pipeline.
				if(StateManager.State != GameStates.UserInput) {
					Debug.LogError("Can only perform this in UserInput state");
					return;
				}
				
				SHUnit unit = SHTurnController.Instance.GetCurrentUnit();
				if (unit == null) {
					return;
				}
				SHWeapon weapon = unit.GetRangeWeapon();
				// The command does nothing when there is no ranged weapon or when its Ammo is 0.
				if (weapon == null || weapon.Ammo == 0) {
					return;
				}
				ReloadAction reloadAction = new ReloadAction(unit, weapon);
				reloadAction.Cheat = true;
				ActionManager.Instance.PerformAction(reloadAction);
			};
			
			// The genestealer and broodlord variants differ only in the unit id they pass to
			// PlaceGenestealer.
			commands["genestealer"] = delegate(string[] arguments) {
				PlaceGenestealer(arguments, UnitSHID.Genestealer_Small);
			};
			commands["genestealer1"] = delegate(string[] arguments) {
				PlaceGenestealer(arguments, UnitSHID.Genestealer_Large_FeederTendrils);
			};
			commands["genestealer2"] = delegate(string[] arguments) {
				PlaceGenestealer(arguments, UnitSHID.Genestealer_Large_FleshHooks);
			};
			commands["genestealer3"] = delegate(string[] arguments) {
				PlaceGenestealer(arguments, UnitSHID.Genestealer_Small_ScythingTalons);
			};
			commands["genestealer4"] = delegate(string[] arguments) {
				PlaceGenestealer(arguments, UnitSHID.Genestealer_Large_AcidMaw);
			};
			commands["genestealer5"] = delegate(string[] arguments) {
				PlaceGenestealer(arguments, UnitSHID.Genestealer_Normal_ScythingTalons);
			};
			commands["broodlord"] = delegate(string[] arguments) {
				PlaceGenestealer(arguments, UnitSHID.Broodlord);
			};
			commands["broodlordst"] = delegate(string[] arguments) {
				PlaceGenestealer(arguments, UnitSHID.Broodlord_ScythingTalons);
			};
			
			commands["blip"] = delegate(string[] arguments) {
				if(StateManager.State != GameStates.UserInput) {
					Debug.LogError("Can only perform this in UserInput state");
					return;
				}
				// The optional second token is the death count. Any exception, including the index
				// error when there is no second token, falls back to a random value from 1 to 3,
				// because the upper bound of Next is exclusive. For example, "blip 2" gives 2, and
				// a bare "blip" gives 1, 2 or 3.
				int deaths = 0;
				try {
					deaths = DataHelper.ParseInt(arguments[1]);
				} catch (Exception){
					deaths = Combat.Random.Next(1, 4);
				}
				UnitDirections direction  = UnitDirections.South;
				// The array order of unit id, direction and deaths is the layout the placement
				// view receives, and PlaceGenestealer adds a fourth armor flag in the same layout.
				ActionManager.Instance.SafeSelectActionView<CheatPlaceUnitActionView>(new object[] {UnitSHID.Blip, direction, deaths});
			};
			
			commands["distance"] = delegate(string[] arguments) {
				if(StateManager.State != GameStates.UserInput) {
					Debug.LogError("Can only perform this in UserInput state");
					return;
				}
				ActionManager.Instance.SafeSelectActionView<CheatTestDistanceActionView>(new object[] {});
			};
			
			commands["jam_enable"] = delegate(string[] arguments) {
				// The flag is inverted, so enabling jams sets NoJam to false.
				SHModel.Instance.Cheats.NoJam = false;
				Debug.LW("Jams are now enabled");
			};
			commands["jam_disable"] = delegate (string[] arguments) {
				SHModel.Instance.Cheats.NoJam = true;
				Debug.LW("Jams are now disabled");
			};
			
			commands["mal_enable"] = delegate(string[] arguments) {
				SHModel.Instance.Cheats.Malfunction = true;
				Debug.LW("Assault cannon will explode now !");
			};
			commands["mal_disable"] = delegate (string[] arguments) {
				SHModel.Instance.Cheats.Malfunction = false;
				Debug.LW("Malfunction cheat disabled");
			};
			
			commands["alwayshit_enable"] = delegate(string[] arguments) {
				SHModel.Instance.Cheats.AlwaysHit = true;
				Debug.LW("Terminators will always hit enemies now !");
			};
			commands["alwayshit_disable"] = delegate (string[] arguments) {
				SHModel.Instance.Cheats.AlwaysHit = false;
				Debug.LW("Normal hit mode restored");
			};
			
			commands["gui_enable"] = delegate(string[] arguments) {
				UICamera.current.gameObject.SetActive(true);
				Debug.LW("GUI shown");
			};
			commands["gui_disable"] = delegate (string[] arguments) {
				UICamera.current.gameObject.SetActive(false);
				Debug.LW("GUI hidden");
			};
			
			commands["devilcommander"] = delegate(string[] arguments) { 
				// This command and debug toggle their flag rather than set it, so each call flips
				// the current value.
				SHModel.Instance.Cheats.DevilCommander = !SHModel.Instance.Cheats.DevilCommander;
				Debug.LW("Devil commander mode: " + SHModel.Instance.Cheats.DevilCommander);
			};
			commands["debug"] = delegate(string[] arguments) {
				SHModel.Instance.DebugMode = !SHModel.Instance.DebugMode;
				Debug.LW("Debug mode: " + SHModel.Instance.DebugMode);
			};
			commands["ack_stop"] = delegate(string[] arguments) {
				MPGameManager.Instance.StopAcknowledge();
				Debug.LW("Stopped MP acknowledge ");
			};
			commands["light"] = delegate(string[] arguments) {
				// The command toggles by object name: an existing CheatLight is destroyed, and
				// otherwise a spotlight is created at a fixed angle.
				GameObject go = GameObject.Find("CheatLight");
				if (go != null) {
					GameObject.Destroy(go);
					return;
				}
				go = new GameObject("CheatLight", typeof(Light));
				Light light = go.GetComponent<Light>();
				light.type = LightType.Spot;
				light.intensity = 1f;
				light.cookieSize = 10f;
				go.transform.localEulerAngles = new Vector3(50f, -30f, 0f);
			};
			
			// HIDING
			commands["wallhiding"] = delegate(string[] arguments) {
				// A missing subcommand does nothing, and an unknown subcommand or a facing command
				// without a value is also ignored.
				if (arguments.Length < 2) {
					return;
				}
				if(arguments[1] == "info") {
					HideRendererManager.Instance.LogInfo();
				} else if (arguments[1] == "all") {
					HideRendererManager.Instance.ShowAll();
				} else if (arguments[1] == "facing" && arguments.Length > 2) {
					HideRendererManager.Instance.SetFacing(DataHelper.ParseInt(arguments[2]));
				}
			};
			documentation["wallhiding"] = "arguments:\n- info : prints a list of all renderers and their direction.\n" +
				"-all : Unhides all hidden objects.\n- facing : Set the current facing.";
			
			commands["help"] = delegate(string[] arguments) {
				Debug.L(MissionControlManager.Instance.PrintTree(true));
				Debug.L(MissionControlManager.Instance.PrintTree(false));
				string msg = "Commands:";
				// Dictionary enumeration order is not guaranteed, so the listed order of commands
				// is not fixed.
				foreach (KeyValuePair<string, CommandDelegate> kvp in commands) {
					msg += "\n\t" + kvp.Key;
					if (documentation.ContainsKey(kvp.Key)) {
						// Each newline in the help text becomes a newline plus two tabs, so
						// multi-line help stays indented under its command.
						msg += "\n\t\t" + documentation[kvp.Key].Replace("\n", "\n\t\t");
					}
				}
				
				Debug.L(msg);
			};
			documentation["help"] = "Displays a list all entities and a list of all the commands.";
			commands["gamenotify"] = delegate(string[] arguments) {
				// Each missing token falls back to localized default text. Because tokens are
				// split on spaces, a typed title or message cannot contain a space. For example,
				// "gamenotify Hi" shows the title Hi with the default message.
				string title = Localizer.GetText("GAME_TEXT_GAMENOTIFICATION");
				if (arguments.Length > 1) {
					title = arguments[1];
				}
				string message = Localizer.GetText("GAME_TEXT_GAMENOTIFICATION_FROMCOMMANDLINE");
				if (arguments.Length > 2) {
					message = arguments[2];
				}
				Debug.L("GameNotify: " + title + " - " + message);
				IngameGUIManager.Instance.ShowNotification(title, message, false);
			};
			commands["globalnotify"] = delegate(string[] arguments) {
				// Works like gamenotify but with three positional tokens: title, subtitle and
				// message, each defaulting independently.
				string title = Localizer.GetText("GAME_TEXT_GLOBALNOTIFICATION");
				if (arguments.Length > 1) {
					title = arguments[1];
				}
				string subTitle = Localizer.GetText("GAME_TEXT_GLOBALNOTIFICATION_SUB");
				if (arguments.Length > 2) {
					subTitle = arguments[2];
				}
				string message = Localizer.GetText("GAME_TEXT_GLOBALNOTIFICATION_DESC");
				if (arguments.Length > 3) {
					message = arguments[3];
				}
				Debug.L("GlobalNotify: " + title + " - " + subTitle + " - " + message);
				GlobalNotification.Queue(title, subTitle, message,
					"Achievements/SH_Achievements/CLAWS", GlobalNotification.NotificationType.MultiplayerMessage);
			};
			commands["serialize"] = delegate(string[] arguments) {
				Debug.L("Serializing entities...");
				MissionControlManager.Instance.Serialize();
			};
			commands["timescale"] = delegate(string[] arguments) {
				// With no argument the timescale returns to 1. "timescale 0.5" halves game speed,
				// and 0 pauses anything scaled by Time.timeScale.
				float timescale = 1;
				if (arguments.Length > 1) {
					timescale = DataHelper.ParseFloat(arguments[1]);
				}
				Debug.L("Setting timescale to " + timescale);
				Time.timeScale = timescale;
			};
			commands["updategui"] = delegate(string[] arguments) {
				IngameGUIManager.Instance.UpdateGUI();
			};
		}
		
		/** @brief Method for calling all the place genestealer commands. Sets 
			the start direction to the second argument if possible and executes the command.
			 */
		void PlaceGenestealer(string[] arguments, UnitSHID unitSHID) {
			if(StateManager.State != GameStates.UserInput) {
				Debug.LogError("Can only perform this in UserInput state");
				return;
			}
			UnitDirections direction  = UnitDirections.South;
			bool armor = false;
			// Parsing of the direction token ignores case, and "armor" is accepted as either the
			// second or the third token. "genestealer armor" gives South with armor, and a second
			// token that names no UnitDirections member throws, which resets the direction to
			// South.
			if (arguments.Length > 1) {
				if (arguments[1] == "armor") {
					armor = true;
				} else {
					try {
						direction = (UnitDirections) System.Enum.Parse(typeof(UnitDirections), 
							arguments[1], true);
					}
					catch {
						direction  = UnitDirections.South;
					}
				}
			}
			if (arguments.Length > 2 && arguments[2] == "armor") {
				armor = true;
			}
			
			// Manually placed units always pass 0 for the death count.
			ActionManager.Instance.SafeSelectActionView<CheatPlaceUnitActionView>(
				new object[] {unitSHID, direction, 0, armor});
		}
		
		
		/// <summary>
		/// Returns true when a handler was found and run, and false for an unknown word. The caller
		/// is not told whether the handler itself rejected its state or arguments, and an exception
		/// thrown inside a handler propagates out of this method.
		/// </summary>
		public bool Execute(string command) {
			string[] args = command.Split(' ');
			string comStr = args[0].ToLower();
			CommandDelegate comD;
			if (commands.TryGetValue(comStr, out comD)) {
				comD(args);
				return true;
			}
			return false;
		}
		
	}
}
