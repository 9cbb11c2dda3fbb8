/*
 * Queues tutorial popups by key and shows them one at a time. Each popup's prefab is loaded by
 * language and platform and parented under whichever GUI root exists. A request on an empty queue
 * displays at once, while later requests wait until CloseTutorial removes the head and shows the
 * next one. Each displayed key is recorded and triggers a save, so repeat requests are skipped
 * unless forced. Update reads the level name, turn and placement phase to choose which keys to
 * request, and can skip itself when neither the turn nor the phase has changed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GarroTix;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;
using GarroTix.NetworkedCombatSystem.Model.Phases;
using GarroTix.SaveGameSystem;
using EvteLio.SpaceHulk.GUI;

	public class TutorialManager
	{
		private static TutorialManager instance;
		/// <summary>
		/// Created on first access with an empty queue and Enabled set to true.
		/// </summary>
		public static TutorialManager Instance 
		{
			get 
			{
				if (instance == null) 
				{
					instance = new TutorialManager();
					instance.tutorialQueue = new List<string>();
					instance.Enabled = true;
				}
				return instance; 
			}
		}

		/// <summary>
		/// Index 0 is the tutorial currently on screen and stays there until CloseTutorial, so a
		/// non-empty queue means a popup is up.
		/// </summary>
		private List<string> tutorialQueue;
		public System.Action OnDisplayMessage;
		public System.Action OnCloseMessage;
		public string TutorialState { get; private set; }
		public bool Enabled { get; set; }
		
		private List<string> tutorialsShown = new List<string>();

		/// <summary>
		/// Reset to -1 by ClearTutorialState, so the next Update with onlyIfTurnChanged does not
		/// match any turn of 0 or above and always runs.
		/// </summary>
		private int currentTurn = -1;
		
		private bool isTutorialShowing = false;
		/// <summary>
		/// True while WaitBeforeShow is in its delay, so IsTutorialShowing reports busy before the
		/// popup actually appears.
		/// </summary>
		private bool waitingForTutorialToShow = false;

		public bool IsTutorialShowing
		{
			get
			{
				return isTutorialShowing || waitingForTutorialToShow;
			}
		}
		
		public void ShowTutorial(string tutorialKey, float waitForSeconds)
		{
			ShowTutorial (tutorialKey, waitForSeconds, false);
		}
		public void ShowTutorial(string tutorialKey, float waitForSeconds, bool showEvenIfAlreadyShown)
		{
			// This class is not a MonoBehaviour, so the delay coroutine runs on the in-game GUI
			// manager.
			IngameGUIManager.Instance.StartCoroutine(WaitBeforeShow(tutorialKey, waitForSeconds, showEvenIfAlreadyShown));
		}
		
		private IEnumerator WaitBeforeShow(string tutorialKey, float waitForSeconds, bool showEvenIfAlreadyShown)
		{
			waitingForTutorialToShow = true;
			
			yield return new WaitForSeconds(waitForSeconds);
			
			ShowTutorial(tutorialKey, showEvenIfAlreadyShown);
			
			waitingForTutorialToShow = false;
		}
		
		public void ShowTutorial(string tutorialKey)
		{
			ShowTutorial(tutorialKey, false);
		}
		public void ShowTutorial(string tutorialKey, bool showEvenIfAlreadyShown)
		{
			// Forced requests bypass the shown check; keys already waiting in the queue are still
			// dropped below.
			if(!showEvenIfAlreadyShown && TutorialAlreadyDisplayed(tutorialKey)) return; // should only see it once
			
			//check we're not showing a tutorial, will cause problems if we are.
			if(tutorialQueue.Count > 0 )
			{
				if(tutorialQueue.Contains(tutorialKey))
				{
					return;
				}
				else
				{
					tutorialQueue.Add(tutorialKey); //add to queue so we see later
					return;
				}
			}
			else
			{
				// An empty queue means nothing is on screen, so the key becomes the head and is
				// displayed at once.
				tutorialQueue.Add(tutorialKey);
				display();
			}
		}
		
		private void display()
		{
			if(tutorialQueue.Count == 0)
			{
				isTutorialShowing = false;
				
				if (IngameGUIManager.Instance != null) 
				{
					IngameGUIManager.Instance.UpdateGUI();
				}
				
				return;
			}
			
			string tutorialKey = tutorialQueue[0];
			
			// Set before the prefab check, so TutorialState names the key even when its prefab is
			// missing.
			TutorialState = tutorialKey;
			
			GameObject prefab = GetTutorialPrefab(tutorialKey);
						
			// A missing prefab is dropped from the queue as if closed, so later keys still show.
			if(prefab == null) 
			{
				// CloseTutorial removes this head and calls display again for the next key, so
				// each missing prefab consumes exactly one entry.
				CloseTutorial();
				return;
			}
			
			if (IngameGUIManager.Instance != null) 
			{
				// If neither GUI root exists, nothing is instantiated, but the key is still marked
				// shown and the showing flag is still set.
				GameObject go = NGUITools.AddChild(IngameGUIManager.Instance.InFrontOfEveryThing, prefab);
				go.transform.localPosition = new Vector3(0f, 0f, 250f);
				IngameGUIManager.SetActive(go, true);
			}
            else if (GameScreen.Instance != null)
            {
                GameObject go = NGUITools.AddChild(GameScreen.Instance.TutorialPopupParent, prefab);
                go.transform.localPosition = new Vector3(0f, 0f, -1000f);
                IngameGUIManager.SetActive(go, true);
            }
			
			isTutorialShowing = true;
			
			// Saves only the first time a key is recorded.
			SetTutorialShown(tutorialKey);
			
			if(OnDisplayMessage != null) OnDisplayMessage();
		}
		
		/// <summary>
		/// Removes the head; if more keys remain, the next one is shown without firing
		/// OnCloseMessage, which fires only once the queue empties.
		/// </summary>
		public void CloseTutorial()
		{
			if(tutorialQueue.Count>0) 
			{
				tutorialQueue.RemoveAt(0);
			}
			
			if(tutorialQueue.Count>0) 
			{
				display();
			} 
			else 
			{			
				if(OnCloseMessage != null) OnCloseMessage();
				
				isTutorialShowing = false;
				
				if (IngameGUIManager.Instance != null) 
				{
					IngameGUIManager.Instance.UpdateGUI();
				}
                else if (GameScreen.Instance != null)
                {
                    GameScreen.Instance.UpdateTutorial();
                }
			}
		}
		
		public List<string> TutorialsShown
		{
			get { return tutorialsShown; }
		}
		
		/// <summary>
		/// Same duplicate check as SetTutorialShown but triggers no save.
		/// </summary>
		public void AddTutorialShown(string shownString)
		{
			if(!tutorialsShown.Contains(shownString)) 
			{
				tutorialsShown.Add(shownString);	
			}
		}
	
		//Returns the correct tutorial for the current platform, or Default if not found for a particular platform
		public GameObject GetTutorialPrefab(string tutorialKey)
		{
			// For example, on iPhone with language L the order is Tutorials/L/iOS/key, then
			// Tutorials/L/Default/key, then Tutorials/US/Default/key; null is returned if all
			// three fail.
			GameObject tempGo = null;
						
			string platform = "Standalone";
			
			if(Application.platform == RuntimePlatform.IPhonePlayer)
			{
				platform = "iOS";
			}
			tempGo = Resources.Load("Tutorials/" + SystemSettings.Instance.PreferredLanguage + "/" + platform + "/" + tutorialKey) as GameObject;			
			
			if(tempGo == null) 
			{	
				tempGo = Resources.Load("Tutorials/" + SystemSettings.Instance.PreferredLanguage + "/Default/" + tutorialKey) as GameObject;			
			}
			
			if(tempGo == null) 
			{	
				tempGo = Resources.Load("Tutorials/US/Default/" + tutorialKey) as GameObject;			
			}
			
			if(tempGo == null)
			{
				string errorMsg = "Tutorial not found: Tutorials/" + SystemSettings.Instance.PreferredLanguage + "/Default/" + tutorialKey;
				Debug.LogError(errorMsg);
			}		
			
			return tempGo;
		}
	
		public bool TutorialAlreadyDisplayed(string tutorialId)
		{
			return tutorialsShown.Contains(tutorialId);
		}
		
		public void SetTutorialShown(string tutorialKey)
		{
			if (!tutorialsShown.Contains(tutorialKey)) 
			{
				tutorialsShown.Add(tutorialKey);
				SaveGameSystem.Instance.Save();
			}
		}
		
		/// <summary>
		/// Leaves the queue and the showing flags untouched.
		/// </summary>
		public void ClearTutorialState()
		{
			TutorialsShown.Clear();
			currentTurn = -1;
			isTerminatorDeploy = false;
			TutorialState = string.Empty;
		}
		
		private bool isTerminatorDeploy = false;
		
		public void Update(bool onlyIfTurnChanged)
		{
			if(!instance.Enabled)
			{
				return;
			}
			// True while the model is in PlaceUnitsPhase; stored as isTerminatorDeploy for the
			// change check.
			bool phaseChange = SHModel.Instance.IsPhase<PlaceUnitsPhase>();
			string level = SHModel.Instance.LevelName;
			// For example, turn 0 in placement followed by turn 0 out of placement still runs,
			// because the phase flag changed.
			if (onlyIfTurnChanged && currentTurn == SHTurnController.Instance.CurrentTurn && phaseChange == isTerminatorDeploy)
			{
				return;
			}
			
			isTerminatorDeploy = phaseChange;
			currentTurn = SHTurnController.Instance.CurrentTurn;
			bool isGameVs = false;
			if (SHModel.Instance != null && SHModel.Instance.CurrentGameType == GameType.NetworkVS)
			{
				isGameVs = true;
			}
			bool isGameP2P = false;
			if (SHModel.Instance != null && SHModel.Instance.CurrentGameType == GameType.P2P)
			{
				isGameP2P = true;
			}
			
			Debug.Log(2, "MissionKey: " + level + ", TurnCount: " + currentTurn + ", Is Terminator deploy:" + isTerminatorDeploy);
			
			// Multiplayer games get only the turn 0 tutorial outside placement.
			if (isGameVs || isGameP2P)
			{
				if (currentTurn == 0 && !isTerminatorDeploy)
				{
					ShowTutorial("Turn0-Multiplayer", 1f);
				}
			}
			
			// Intro 1 and Intro 2 force their popups to show every time; Intro 3 and Intro 4 show
			// theirs only once.
			if (!isGameVs && !isGameP2P)
			{
				if (level == "Tutorial/Intro 1")
				{
					switch(currentTurn) 
					{
					case 0:
						if(isTerminatorDeploy)
						{
							ShowTutorial("Tut-Deploy", 1f, true);
						}
						break;
					case 1:
						if(!isTerminatorDeploy)
						{
							ShowTutorial("Tut-Deployment", 1f, true);
						}
						break;
					}
				}
				else if (level == "Tutorial/Intro 2")
				{
					switch(currentTurn) 
					{
					case 0:
						if(isTerminatorDeploy)
						{
							ShowTutorial("Tut-DeployMore", 1f, true);
						}
						break;
					}
				}
				else if (level == "Tutorial/Intro 3")
				{
					switch(currentTurn) 
					{
					case 0:
						if(isTerminatorDeploy)
						{
							ShowTutorial("Tut-Cleanse", 1f);
						}
						break;
					}
				}
				else if (level == "Tutorial/Intro 4")
				{
					switch (currentTurn) {
					case 0:
						if (isTerminatorDeploy)
						{
							ShowTutorial("Tut-Bulkhead", 1f);
						}
						break;
					default:
						break;
						
					}
				}
			}
		}
	}
