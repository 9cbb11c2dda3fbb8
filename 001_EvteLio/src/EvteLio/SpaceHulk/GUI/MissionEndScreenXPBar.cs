namespace EvteLio.SpaceHulk.GUI {
    using System.Collections.Generic;
    using System.Linq;
    using System.Collections;
    using UnityEngine;

    /// <summary>
    /// Displays a progress/awards xp bar in a mission end screen
    /// </summary>
    public class MissionEndScreenXPBar : MonoBehaviour
    {
        /// <summary>
        /// The UISlider used for the progress bar
        /// </summary>
        [SerializeField]
        private UISlider xpBar;

        [SerializeField]
        private GameObject levelUpIcon;

        /// <summary>
        /// The maximum player rank label, shown when the player has reached maximum rank
        /// </summary>
        [SerializeField]
        private GameObject maxLabel;

        /// <summary>
        /// The current amount of xp points the player's character has
        /// </summary>
        private float currentXp;

        /// <summary>
        /// The current ranking level of the player
        /// </summary>
        private int currentLevel;

        private int maxLevel;

        /// <summary>
        /// The required amount of xp points to reach the next rank
        /// </summary>
        private int requiredXpForNextLevel;

        private bool maxed;

        private System.Collections.IEnumerator addCoroutine;

        private float xpToAdd;

        /// <summary>
        /// Plays the xp counter sound effect only every few frames
        /// </summary>
        private int clickSoundFrameCounter;

        private void Awake() {
            // The icon stays hidden until the first rank is gained, and then remains shown.
            this.levelUpIcon.SetActive(false);
        }

        /// <summary>
        /// Coroutine that scales the progress bar's height's scale from 0 to 100% to show a smooth intro
        /// </summary>
        /// <returns>An IEnumerator for the effect to use in Unity's coroutine system</returns>
        private System.Collections.IEnumerator StartAnimationCoroutine() {
            this.transform.localScale = new Vector3(1, 0, 1);
            const float startAnimationSpeed = 1.0f;

            while(this.transform.localScale.y < 1.0f) {
                this.transform.localScale = Vector3.Lerp(this.transform.localScale, Vector3.one, Time.deltaTime * startAnimationSpeed);
                yield return null;
            }
            this.transform.localScale = Vector3.one;
        }

        /// <summary>
        /// Starts showing the progress bar's intro animation
        /// </summary>
        public void Show() {
            this.gameObject.SetActive(true);
            this.StartCoroutine(this.StartAnimationCoroutine());
        }

        /// <summary>
        /// Sets the current, old-session values on which the progress bar's values shall be added: Ranking level, xp amount and maximum level 
        /// </summary>
        /// <param name="xp">The current amount of xp points the player has</param>
        /// <param name="level">The current ranking level</param>
        /// <param name="maxLevel">The highest possible ranking level player can reach</param>
        public void SetStats(int xp, int level, int maxLevel) {
            this.currentXp = xp;
            this.currentLevel = level;
            this.maxLevel = maxLevel;

            // At the top rank the bar is hidden before the next-rank requirement is read.
            if(level == maxLevel) {
                this.SetMaxed();
                return;
            }

            this.maxLabel.SetActive(false);
            this.requiredXpForNextLevel = PlayerUnit.GetMaxXpAmount(level);
            this.xpBar.value = this.currentXp / this.requiredXpForNextLevel;
        }

        public void Hide() {
            this.gameObject.SetActive(false);
            this.addCoroutine = null;
        }

        /// <summary>
        /// Begins adding a certain amount of xp points to the progress bar, a coroutine will take care of the actual implementation
        /// </summary>
        /// <param name="xp">The amount of xp points to add</param>
        public void AddXp(int xp) {
            if(this.maxed) return;

            this.xpToAdd += xp;
            // Only one fill coroutine runs at a time. Further AddXp calls only raise xpToAdd, and
            // the running loop picks that up on its next step.
            if(this.addCoroutine == null) {
                this.addCoroutine = this.AddXPCoroutine();
                this.StartCoroutine(this.addCoroutine);
            }
        }

        /// <summary>
        /// Coroutine for handling the adding of xp points to the bar, also checks for any rank ups
        /// </summary>
        /// <returns>An IEnumerator for Unity's coroutine system</returns>
        private System.Collections.IEnumerator AddXPCoroutine() {
            this.clickSoundFrameCounter = 0;

            while(this.xpToAdd > 0.0f) {
                // Each frame moves a fixed share of what is still pending: 0.755 of it per second,
                // scaled by frame time. With 100 points pending at 60 fps a step is about 1.26
                // points, so the bar fills fast at first and slows as the remainder shrinks.
                float speed = Mathf.Lerp(0.0f, this.xpToAdd * 1.51f, 0.5f) * Time.deltaTime;

                this.clickSoundFrameCounter++;
                // The counter sound plays on every fourth frame, not on every frame.
                if(this.clickSoundFrameCounter > 3) {
                    AudioHandler.Instance.PlayAudio(GUIAudio.Instance.xpCounterSfx);
                    this.clickSoundFrameCounter = 0;
                }

                // The share never reaches zero on its own, so once less than one point would
                // remain the whole remainder is added and the loop can end.
                if(this.xpToAdd - speed < 1) {
                    this.currentXp += this.xpToAdd;
                    this.xpToAdd = 0.0f;
                    
                } else {
                    this.xpToAdd -= speed;
                    this.currentXp += speed;
                }

                // Level up!
                if(this.currentXp >= this.requiredXpForNextLevel) {
                    this.levelUpIcon.SetActive(true);
                    AudioHandler.Instance.PlayAudio(GUIAudio.Instance.levelUpSfx);

                    // Overflow carries into the new rank. With 100 required and 130 reached, the
                    // bar restarts at 30. Only one rank is gained per frame, so any further
                    // overflow is handled on later frames.
                    this.currentXp = this.currentXp - this.requiredXpForNextLevel;
                    this.currentLevel += 1;
                    this.requiredXpForNextLevel = PlayerUnit.GetMaxXpAmount(this.currentLevel);

                    // At the top rank the bar is hidden and any pending points are dropped. AddXp
                    // then ignores new points because maxed is set.
                    if(this.currentLevel == this.maxLevel) {
                        this.SetMaxed();
                        break;
                    }

                }

                this.xpBar.value = this.currentXp / this.requiredXpForNextLevel;
                yield return new WaitForEndOfFrame();
            }

            // Clearing this lets the next AddXp start a new coroutine.
            this.addCoroutine = null;
        }

        /// <summary>
        /// Shortcut for handling the player maxed state
        /// </summary>
        private void SetMaxed() {
            this.maxLabel.SetActive(true);
            this.xpBar.gameObject.SetActive(false);
            this.maxed = true;
        }
    }
}
