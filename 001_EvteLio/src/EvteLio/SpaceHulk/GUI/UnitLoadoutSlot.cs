/*
 * Holds the display state of one loadout button: which item, text keys and sprite it shows, and
 * whether it is empty, equipped, locked or new. Screen code drives it through the Set methods.
 * Each Set method updates the public flag and toggles the matching overlay icon. The locked and
 * empty flags together decide whether the attached MenuButton gets its expanding highlight. NewID
 * keeps the key that the screen removes from its new-item list when the slot is hovered.
 */
using UnityEngine;

namespace EvteLio.SpaceHulk.GUI
{
    public class UnitLoadoutSlot : MonoBehaviour
    {
        [SerializeField]
        private UISprite uiSprite;
        [SerializeField]
        private UISprite equippedIcon;
        [SerializeField]
        private GameObject lockedIcon;
        [SerializeField]
        private GameObject newIcon;

        public enum Category
        {
            None,
            Weapons,
            Skills,
            PsiAbs,
            Equipment
        };

        public Category ItemCategory { get; private set; }
        public string ItemID { get; private set; }
        public string TitleID { get; private set; }
        public string DescriptionID { get; private set; }
        public string Sprite
        {
            get
            {
                return uiSprite.spriteName;
            }
        }
        public string NewID { get; private set; }

        public bool Empty { get; private set; }
        public bool Equipped { get; private set; }
        public bool Locked { get; private set; }
        public bool New { get; private set; }

        public int UnlockLevel { get; private set; }

        /// <summary>
        /// Resets every overlay to off. SetLocked and SetEmpty each recompute the highlight from
        /// both flags, so the result is the same whichever runs first. Needs a MenuButton on the
        /// same GameObject.
        /// </summary>
        private void Awake()
        {
            SetEquipped(false);
            SetLocked(false, 0);
            SetEmpty(false);
            SetNew(false, string.Empty);
        }

        public void SetCategory(Category category)
        {
            ItemCategory = category;
        }

        public void SetItem(string itemID)
        {
            ItemID = itemID;
        }

        public void SetItem(string itemID, string sprite)
        {
            ItemID = itemID;
            uiSprite.spriteName = sprite;
        }

        public void SetText(string titleId, string descriptionId)
        {
            TitleID = titleId;
            DescriptionID = descriptionId;
        }

        public void SetEquipped(bool equipped)
        {
            Equipped = equipped;
            equippedIcon.gameObject.SetActive(equipped);
        }

        /// <summary>
        /// The highlight is shown only when the slot is neither locked nor empty. For example,
        /// locking a filled slot turns it off, and unlocking it turns it back on while Empty stays
        /// false.
        /// </summary>
        public void SetLocked(bool locked, int unlockLevel)
        {
            Locked = locked;
            lockedIcon.SetActive(locked);
            GetComponent<MenuButton>().SetExpandingHighlight(!Locked && !Empty);
            UnlockLevel = unlockLevel;
        }

        public void SetEmpty(bool empty)
        {
            Empty = empty;
            // Same rule as in SetLocked, recomputed here so the two flags can be changed in any
            // order.
            GetComponent<MenuButton>().SetExpandingHighlight(!Locked && !Empty);
        }

        /// <summary>
        /// newId is the key the screen removes from its new list on hover. It can be an item ID or
        /// a slot name such as PsiSlotName plus a number.
        /// </summary>
        public void SetNew(bool _new, string newId)
        {
            NewID = newId;
            New = _new;
            newIcon.SetActive(_new);
        }
    }
}
