/*
 * Shows one achievement entry. Initialize fills the name and description labels in upper case,
 * sets the picture sprite by key and picks the locked or unlocked look. The State setter does the
 * visual switch: the icon and inactive sprites are shown only when locked. Start reapplies the
 * serialized state so that an entry set up in the editor shows the right look before any
 * Initialize call.
 */
using System;
using UnityEngine;
using GarroTix.NetworkedCombatSystem;

namespace EvteLio.SpaceHulk.GUI
{
    public class AchievementHolder : MonoBehaviour
    {
        public enum HolderState
        {
            Unlocked,
            Locked
        };

        [SerializeField]
        private UISprite icon;
        [SerializeField]
        private UILabel nameLabel;
        [SerializeField]
        private UILabel descriptionLabel;
        [SerializeField]
        private UISprite inactive;
        [SerializeField]
        private UISprite image;

        [SerializeField]
        private HolderState _state;

        private void Start()
        {
            State = this._state;
        }

        private void LoadImage(string key)
        {
            image.spriteName = key;
        }

        public HolderState State
        {
            get { return _state; }
            set {

                if (value == HolderState.Unlocked)
                {
                    icon.enabled = false;
                    inactive.enabled = false;
                }
                else if (value == HolderState.Locked)
                {
                    icon.enabled = true;
                    inactive.enabled = true;
                }

                _state = value;
            }
        }

        /// <summary>
        /// Activates the object first so a hidden holder becomes visible. Name and description must
        /// not be null, since ToUpper is called on both.
        /// </summary>
        public void Initialize(string name, string description, string key, bool unlocked)
        {      
            gameObject.SetActive(true);
            nameLabel.text = name.ToUpper();
            descriptionLabel.text = description.ToUpper();
            LoadImage(key);
            State = (unlocked ? HolderState.Unlocked : HolderState.Locked);
        }
    }
}
