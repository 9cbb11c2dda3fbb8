/*
 * Drives the in-game unit buttons for two squads of terminators, five buttons per squad, showing
 * each unit's state: deployment, death, AP and psi bars, and status icons. Call Init first, then
 * InitSquad1/InitSquad2 to bind units to buttons and record the bound ones in
 * AllActiveUnitButtons. Unit lookups, UpdateState refreshes and the mission-over mode all work on
 * that list. Two button references are shared between the highlight methods: the persistent
 * selection and a temporary hover-style highlight that must never override it.
 */
using EvteLio.SpaceHulk.View;
using System;
using System.Collections.Generic;
using System.Linq;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;
using UnityEngine;

namespace EvteLio.SpaceHulk.GUI
{
		public class SquadButtonsContainer : MonoBehaviour
		{
				[SerializeField]
				GameObject squad1Container;
				[SerializeField]
				GameObject squad2Container;
				[SerializeField]
				List<TerminatorUnitMenuButton> squad1UnitButtons;
				[SerializeField]
				List<TerminatorUnitMenuButton> squad2UnitButtons;

				/// <summary>
				/// Button in the Selected state. UpdateState keeps it Selected and clears this
				/// field when the turn controller reports no current unit.
				/// </summary>
				MenuButton selectedButton;
				/// <summary>
				/// Temporary highlight from SetTemporalHighlight. It stays null whenever it would
				/// coincide with selectedButton or an inactive button.
				/// </summary>
				MenuButton temporalHighlightButton;

				public void InitSquad1 (Squad squad)
				{
						InitSquad (squad, squad1UnitButtons);
				}

				public void InitSquad2 (Squad squad)
				{
						InitSquad (squad, squad2UnitButtons);
				}

				/// <summary>
				/// Must run before InitSquad1/InitSquad2, which add to this list. Calling it again
				/// discards all earlier bindings.
				/// </summary>
				public void Init ()
				{
						AllActiveUnitButtons = new List<TerminatorUnitMenuButton> ();
				}

				/// <summary>
				/// Always walks five slots, so each list needs at least five buttons, and any units
				/// beyond five get no button. With 3 units, buttons 0 to 2 are bound and 3 and 4
				/// are hidden.
				/// </summary>
				void InitSquad (Squad squad, List<TerminatorUnitMenuButton> unitButtonsList)
				{
						for (int i = 0; i < 5; i++) {
								if (i < squad.Units.Count) {
										var unit = squad.Units [i];
										unitButtonsList [i].SetTerminator (unit);
										AllActiveUnitButtons.Add (unitButtonsList [i]);
								} else {
										unitButtonsList [i].gameObject.SetActive (false);
								}
						}
				}

				public List<TerminatorUnitMenuButton> AllUnitButtons {
						get {
								// Union drops duplicate references and builds a new list on every
								// access.
								return squad1UnitButtons.Union (squad2UnitButtons).ToList ();
						}
				}

				public List<TerminatorUnitMenuButton> AllActiveUnitButtons {
						get;
						private set;
				}

				/// <summary>
				/// Centres squad 1 when it has fewer than five visible buttons, assuming 60 units
				/// per button. With 3 active, middle = 2.5 − 1.5 = 1.0, so x = 60. With 5 active, x
				/// stays 0.
				/// </summary>
				public void ShowOnlySquad1 ()
				{
						var localCoord = squad1Container.transform.localPosition;
						localCoord.x = 0;

						var activeButtons = squad1UnitButtons.Sum (b => b.gameObject.activeSelf ? 1 : 0);
						if (activeButtons < 5) {
								int width = 60;
								float middle = 2.5f - activeButtons * 0.5f;
								localCoord.x = (width * middle);
						}

						squad1Container.transform.localPosition = localCoord;
						squad2Container.SetActive (false);
				}

				public void SetHighlightedButton (GeneratedUnit unit)
				{
						TerminatorUnitMenuButton button = GetUnitButton (unit);
						if (button == null)
								return;

						SetHighlightedButton (button.Menubutton);
				}

				/// <summary>
				/// Passing null demotes the current button back to Active without choosing a new
				/// one.
				/// </summary>
				public void SetHighlightedButton (MenuButton button)
				{
						if (selectedButton != null)
								selectedButton.State = MenuButton.ButtonState.Active;
						if (button != null) {
								selectedButton = button;
								selectedButton.State = MenuButton.ButtonState.Selected;
						}
				}

				public void UpdateState ()
				{		
						UpdateState (squad1UnitButtons);
						// Squad 2 is skipped while its container is hidden, for example after
						// ShowOnlySquad1.
						if (squad2Container.activeSelf) {
								UpdateState (squad2UnitButtons);
						}
				}

				void UpdateState (IEnumerable<TerminatorUnitMenuButton> buttons)
				{
						if (SHTurnController.Instance.GetCurrentUnit () == null) {
								selectedButton = null;
						}

						foreach (TerminatorUnitMenuButton button in buttons) {
								SHUnit unit = button.ShUnit;
                                if (unit == null)
									continue;

								ApBarHandler apHandler = button.apHandler;
								ApBarHandler psiHandler = button.psiHandler;
                                
                                    
								// The branches are checked in order, so a dead unit never reaches
								// the unconscious or exited checks, and only a live, deployed,
								// on-map unit gets visible bars.
								if (!unit.Deployed) {
										button.ShowNotDeployedSprite ();
								} else if (unit.IsReallyDead()) {
										//hide all and show lost							
										button.ClearStatusIcons ();
										button.ShowDeadSprite ();										
										button.Menubutton.State = MenuButton.ButtonState.Inactive;
										apHandler.HideBar ();
										psiHandler.HideBar ();
								} else if (unit.Unconscious) {
										button.Menubutton.State = MenuButton.ButtonState.Inactive;
										apHandler.HideBar ();
										psiHandler.HideBar ();
								} else if (unit.ExitedMap) {
										button.Menubutton.State = MenuButton.ButtonState.Inactive;
										apHandler.HideBar ();
										psiHandler.HideBar ();
								} else {
										button.HideNotDeployedSprite ();
										apHandler.ShowBar ();
										psiHandler.ShowBar ();																	
										
										UnitManager manager = UnitManager.GetInstance (unit);
										// A pending AsyncEvent on the unit's manager makes the
										// button Inactive even if it is the selected one.
										bool performingAnimation = (manager != null && manager.AsyncEvent != null);
										
										if (performingAnimation) {
												button.Menubutton.State = MenuButton.ButtonState.Inactive;
										} else if (button.Menubutton == selectedButton) {
												button.Menubutton.State = MenuButton.ButtonState.Selected;
										} else {
												button.Menubutton.State = MenuButton.ButtonState.Active;
										}
										
										Dictionary<string, Color> statusIcons = UnitStatusInfo.GetStatusIcons (unit);										
										// Icons are rebuilt only when the set differs, which
										// avoids recreating them on every refresh.
										if (!button.HasSameIcons (statusIcons)) {
												button.ClearStatusIcons ();
												foreach (KeyValuePair<string, Color> kvp in statusIcons) {
														button.AddStatusIcon (kvp.Key, kvp.Value);
												}
												button.RearrangeStatusIcons ();
										}
								}

								// Runs for every unit, including dead or undeployed ones.
								apHandler.SetValue (unit.AP, unit.MaxAP);
								if (unit.ClassID == UnitClassID.Librarian || unit.ClassID == UnitClassID.Apothecary) {
										psiHandler.SetClass (unit.ClassID);
										// Only Librarian and Apothecary show the second bar, with
										// 0 passed as its maximum. All other classes hide it.
										psiHandler.SetValue (unit.PsiPoints, 0);
								} else {
										psiHandler.HideBar ();
								}

								// Applied last so the tutorial flag overrides any state set above.
								if (unit.TUTORIAL_NotSelectable)
										button.Menubutton.State = MenuButton.ButtonState.Inactive;
						}
				}




				public void SetTemporalHighlight (SHUnit unit)
				{
						if (unit.TUTORIAL_NotSelectable) {
								return;
						}
						CancelTemporalHighlight ();
						// Assumes the unit has an active button. GetUnitButton returns null
						// otherwise.
						temporalHighlightButton = GetUnitButton (unit).Menubutton;

						if (temporalHighlightButton == selectedButton || temporalHighlightButton.State == MenuButton.ButtonState.Inactive) {
								temporalHighlightButton = null;
						} else {
								temporalHighlightButton.State = MenuButton.ButtonState.Selected;
						}
				}

				public void CancelTemporalHighlight ()
				{
						if (temporalHighlightButton != null) {
								// Leaves the persistent selection in its Selected state.
								if (temporalHighlightButton != selectedButton)
										temporalHighlightButton.State = MenuButton.ButtonState.Active;
								temporalHighlightButton = null;
						}
				}

				public TerminatorUnitMenuButton GetUnitButton (int squadIndex, int unitIndex)
				{
						// Any index other than 0 selects squad 2.
						if (squadIndex == 0)
								return squad1UnitButtons [unitIndex];
						return squad2UnitButtons [unitIndex];
				}

				public TerminatorUnitMenuButton GetUnitButton (SHUnit unit)
				{
						return GetUnitButton (unit.GeneratedUnit);
				}

				public TerminatorUnitMenuButton GetUnitButton (GeneratedUnit unit)
				{
						// Searches only buttons bound during InitSquad and returns null when none
						// matches.
						return AllActiveUnitButtons.Find (delegate(TerminatorUnitMenuButton b) {
								return (b.GenUnit == unit);
						});
				}

				public void SetMissionOverMode ()
				{
						UIPanel myPanel = GetComponent<UIPanel> ();
						// Raises the panel's draw depth and shows it, then strips selection, bars,
						// icons and input from every bound button.
						myPanel.depth = 100;
						gameObject.SetActive (true);
						CancelTemporalHighlight ();
						SetHighlightedButton ((MenuButton)null);
						foreach (TerminatorUnitMenuButton button in AllActiveUnitButtons) {
								button.Menubutton.InputDeactivated = true;
								button.apHandler.HideBar ();
								button.psiHandler.HideBar ();
								button.ClearStatusIcons ();
						}
				}
		}
}
