/*
 * Switches the 3D backdrop between the main menu and the in-game menu, and drives the chapter
 * selection flags through a ChapterFlagHandler. Awake puts this object in the static Instance
 * property and shows the main menu backdrop at once, so other menus can reach it through Instance.
 * The static isFirstTime flag means the warp rift waits four seconds before going to animator
 * state 1 only the first time the main menu backdrop appears. Every later visit jumps straight to
 * state 2.
 */
using System.Collections;
using System.Collections.Generic;
using GarroTix.NetworkedCombatSystem.Model;
using UnityEngine;

namespace EvteLio.SpaceHulk.GUI
{
    public class AscensionMenuEnvironment : MonoBehaviour
    {
        /// <summary>
        /// Static, so every instance shares it and recreating the object does not reset it. The
        /// first GotoMainMenuEnvironment call clears it.
        /// </summary>
        public static bool isFirstTime = true;

        [SerializeField]
        private GameObject mainMenuEnvironment;
        [SerializeField]
        private GameObject spaceHulkEnvironment;
        [SerializeField]
        private GameObject gameMenuEnvironment;
        [SerializeField]
        private Animator warpRiftAnimator;
        [SerializeField]
        private ChapterFlagHandler chapterSelectFlags;        
        [SerializeField]
        private ChapterFlagHandler leftGameChapterFlags;
        [SerializeField]
        private ChapterFlagHandler rightGameChapterFlags;
        [SerializeField]
        private DepthOfFieldScatter dofCamera;

        /// <summary>
        /// Set in Awake, so a later instance replaces an earlier one.
        /// </summary>
        public static AscensionMenuEnvironment Instance
        {
            get;
            private set;
        }

        void Awake()
        {
            Instance = this;
            GotoMainMenuEnvironment();
        }
        
        IEnumerator StartWarpRift()
        {
            //this hides any asset pop in when entering the main menu scene.
            yield return new WaitForSeconds(4f);
            warpRiftAnimator.SetInteger("State", 1);
        }

        public void GotoMainMenuEnvironment()
        {
            gameMenuEnvironment.SetActive(false);
            spaceHulkEnvironment.SetActive(true);
            mainMenuEnvironment.SetActive(true);
            chapterSelectFlags.gameObject.SetActive(false);
            leftGameChapterFlags.gameObject.SetActive(false);
            rightGameChapterFlags.gameObject.SetActive(false);
            
            // Skipped when no MainMenuController instance exists; this DOF camera is then not
            // registered by this call.
            if (MainMenuController.Instance != null)
            {
                MainMenuController.Instance.AddDOFCamera(dofCamera);
                MainMenuController.Instance.UpdateDOFCameras();
            }
                
            if (isFirstTime)
            {
                isFirstTime = false;
                StartCoroutine(StartWarpRift());
            }
            else
            {
                warpRiftAnimator.SetInteger("State", 2);
            }
        }
        
        public void GotoGameEnvironment(UnitChapter chapter)
        {            
            gameMenuEnvironment.SetActive(true);
            mainMenuEnvironment.SetActive(false);
            spaceHulkEnvironment.SetActive(false);
            chapterSelectFlags.gameObject.SetActive(false);
        }

        /// <summary>
        /// Clears every highlight first so only the chosen chapter stays lit. Hover adds a
        /// highlight without clearing the others.
        /// </summary>
        public void SelectChapter(UnitChapter chapter)
        {
            chapterSelectFlags.HideHighLights();
            chapterSelectFlags.RevealFlag(chapter);
            chapterSelectFlags.ShowHighLight(chapter);
        }
        
        public void ChapterOnHover(UnitChapter chapter)
        {            
            chapterSelectFlags.RevealFlag(chapter);
            chapterSelectFlags.ShowHighLight(chapter);
        }

        /// <summary>
        /// Hides every flag, not only this chapter's, but removes only this chapter's highlight.
        /// </summary>
        public void ChapterOnLeave(UnitChapter chapter)
        {
            chapterSelectFlags.HideAllFlags();
            chapterSelectFlags.HideHighLight(chapter);
        }

        public void ShowChapterSelectFlags()
        {
            chapterSelectFlags.HideHighLights();
            chapterSelectFlags.gameObject.SetActive(true);
        }

        public void HideChapterSelectFlags()
        {
            chapterSelectFlags.gameObject.SetActive(false);            
        }
        
        /// <summary>
        /// Keeps the chosen flag visible and moves it aside; ShowAllChapterMenuFlags undoes both.
        /// </summary>
        public void HideOtherChapterMenuFlags(UnitChapter chapter)
        {
            chapterSelectFlags.RevealFlag(chapter);
            chapterSelectFlags.setFlagPositionToSide(chapter);
        }

        public void ShowAllChapterMenuFlags()
        {
            chapterSelectFlags.RevealAllFlags();
            chapterSelectFlags.resetFlagPositions();
        }
    }
}
