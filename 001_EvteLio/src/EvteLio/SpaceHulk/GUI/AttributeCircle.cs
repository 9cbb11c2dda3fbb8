/*
 * Shows one stat of a unit as a number and a circular fill, and lets the player spend skill points
 * to raise it. A SetTerminator overload binds the unit and stat name, reads the value and animates
 * the fill. AllowStatAddButton shows the add button only when the unit can pay
 * SkillPointsRequiredForNextLevel. StatIncreased spends those points, adds one to the stat,
 * animates from the old fill and raises StatAdded and then OnStatIncreased. The fill is the value
 * over a maximum of 6, and the animation coroutine is kept in a field so OnEnable can start it
 * once the object is active.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GarroTix.NetworkedCombatSystem.Model;
using UnityEngine;

namespace EvteLio.SpaceHulk.GUI
{
    public class AttributeCircle : MonoBehaviour
    {
        /// <summary>
        /// Carries the new hover state and the circle that sent it.
        /// </summary>
        public delegate void OnAttributeHover(bool b, AttributeCircle s);

        [SerializeField] private UISprite attributeCircleSprite;
        [SerializeField] private UILabel attributeName;
        [SerializeField] private UISprite attributeIcon;
        [SerializeField] private UISprite highlightIcon;
        [SerializeField] private UILabel attributeNumber;
        [SerializeField] private UIButton attributeAddButton;

        public string nameId;
        public string descriptionId;
        public System.Action OnStatIncreased;
        public OnAttributeHover OnHoverEvent;

        /// <summary>
        /// Stat value that fills the circle completely; a value of 3 gives a fill of 0.5.
        /// </summary>
        private readonly float maxAttributeValue = 6f;
        private float circleAnimationDuration = 0.5f;
        /// <summary>
        /// Value the last animation ended on, used as the start fill when a stat is increased.
        /// </summary>
        private float oldAttributeValue = 0.0f;
        private float currentAttributeValue = 0.0f;
        private GeneratedUnit unit;
        [System.NonSerialized] private SHUnit unitIngame;
        private string statname;
        /// <summary>
        /// Pending or running fill coroutine, kept so a new animation can stop it and OnEnable can
        /// start it.
        /// </summary>
        private IEnumerator animator = null;
        /// <summary>
        /// When false the hover highlight stays hidden; it is toggled together with the add button.
        /// </summary>
        private bool allowHighlight = true;

        public System.Action StatAdded;

        public float CurrentAttibuteValue
        {
            get { return currentAttributeValue; }
        }

        public bool StatButtonOn
        {
            // The add button's own active flag is the record of whether the stat may be raised
            // now.
            get { return attributeAddButton.gameObject.activeSelf; }
        }

        private void Awake()
        {
            // Hidden until AllowStatAddButton finds the unit can pay for the next level.
            attributeAddButton.gameObject.SetActive(false);
        }

        private void OnEnable()
        {
            // Unity stops coroutines when an object is deactivated, and AnimateCircle skips
            // starting while inactive, so the stored animation is started again here.
            if (animator != null)
            {
                StartCoroutine(animator);
            }
        }

        private void OnHover(bool isOver)
        {
            // The highlight follows the pointer only while allowed, but hover listeners are told
            // either way.
            if (allowHighlight)
            {
                highlightIcon.gameObject.SetActive(isOver);
            }

            CallOnHover(isOver);
        }

        private void AnimateCircle(float attributeValue, bool increaseStat)
        {
            // Stopping the previous animation keeps two coroutines from writing fillAmount at the
            // same time.
            if (animator != null)
            {
                StopCoroutine(animator);
            }
            animator = AnimateAttributeCircle(attributeValue, increaseStat);
            // StartCoroutine fails on an inactive object, so the coroutine is created but only
            // started while active in the hierarchy; otherwise OnEnable starts it.
            if (gameObject.activeInHierarchy)
            {
                StartCoroutine(animator);
            }
        }

        /// <summary>
        /// Lerps the fill over circleAnimationDuration seconds. Without increaseStat it grows from
        /// empty; with it, from the previous value, e.g. old 2 and new 3 animate from 0.333 to 0.5.
        /// </summary>
        private IEnumerator AnimateAttributeCircle(float currentAttributeValue, bool increaseStat)
        {
            while (!gameObject.activeInHierarchy)
            {
                yield return null;
            }
            var t = 0f;

            var startValue = 0f;
            var targetValue = currentAttributeValue / maxAttributeValue;

            if (increaseStat)
            {
                startValue = oldAttributeValue / maxAttributeValue;
            }
            // Recorded before the loop, so the next increase starts from this value even if this
            // animation is stopped part way.
            oldAttributeValue = currentAttributeValue;

            while (t < circleAnimationDuration)
            {
                attributeCircleSprite.fillAmount = Mathf.Lerp(startValue, targetValue, t / circleAnimationDuration);
                t += Time.deltaTime;
                yield return null;
            }
            // The last loop step stops short of the full duration, so the fill is set exactly to
            // the target here.
            attributeCircleSprite.fillAmount = targetValue;

        }

        /// <summary>
        /// A current value of zero counts as first setup, so the circle fills from empty; otherwise
        /// it animates from the previous value.
        /// </summary>
        public void SetTerminator(GeneratedUnit unit, string statname)
        {
            this.unit = unit;
            this.statname = statname;

            var initializeAttibute = currentAttributeValue == 0;

            currentAttributeValue = unit.GetStatValue(statname);
            attributeNumber.text = string.Empty + currentAttributeValue;
            AnimateCircle(currentAttributeValue, !initializeAttibute);

        }

        /// <summary>
        /// Reads the value through the in-game unit, while skill point checks and spending still
        /// use its GeneratedUnit.
        /// </summary>
        public void SetTerminator(SHUnit shUnit, string statname)
        {
            this.unit = shUnit.GeneratedUnit;
            this.unitIngame = shUnit;
            this.statname = statname;

            var initializeAttibute = currentAttributeValue == 0;

            currentAttributeValue = unitIngame.GetStatValue(statname);
            attributeNumber.text = string.Empty + currentAttributeValue;
            AnimateCircle(currentAttributeValue, !initializeAttibute);
        }

        public void AllowStatAddButton(bool on)
        {
            // The button and highlight turn on only when both asked for and affordable; failing
            // either turns both off.
            if (on && HasSkillPointsRequiredForNextLevel())
            {
                attributeAddButton.gameObject.SetActive(true);
                AllowHightlight(true);
            }
            else
            {
                attributeAddButton.gameObject.SetActive(false);
                AllowHightlight(false);
            }
        }

        public bool HasSkillPointsRequiredForNextLevel()
        {
            return unit.SkillPoints >= SkillPointsRequiredForNextLevel();
        }

        public int SkillPointsRequiredForNextLevel()
        {
            // The cost is derived from the stat's current value, so it changes as the stat rises.
            return PlayerUnit.GetSkillPointAmount(unit.GetStatValue(statname));
        }

        public void StatIncreased()
        {
            // Does nothing while the add button is hidden.
            if (!StatButtonOn)
            {
                return;
            }
            // Points are taken before the stat rises, so the price paid is the one for the current
            // level.
            unit.SkillPoints -= SkillPointsRequiredForNextLevel();
            unit.AddStatValue(statname, 1);
            AudioHandler.Instance.PlayAudio(GUIAudio.Instance.levelUpSfx);

            currentAttributeValue = unit.GetStatValue(statname);
            attributeNumber.text = string.Empty + currentAttributeValue;
            AnimateCircle(currentAttributeValue, true);
            if (StatAdded != null)
            {
                StatAdded();
            }
            // A fresh hover-on shows the highlight and fires OnHoverEvent again after the change.
            OnHover(true);
            if (OnStatIncreased != null)
            {
                OnStatIncreased();
            }
        }

        private void AllowHightlight(bool on)
        {
            allowHighlight = on;
            // The highlight is hidden on every toggle; a later hover shows it if allowed.
            highlightIcon.gameObject.SetActive(false);
        }

        private void CallOnHover(bool isOver)
        {
            if (OnHoverEvent != null)
            {
                OnHoverEvent(isOver, this);
            }
        }
    }
}
