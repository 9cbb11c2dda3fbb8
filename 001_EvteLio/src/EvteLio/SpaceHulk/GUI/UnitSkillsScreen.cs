/*
 * Edits a unit's skill selections through two rows of slots. The skillSlots row mirrors the unit's
 * chosen skills. Clicking one opens a paged inventory of every skill for the unit, where entries
 * already chosen are marked equipped and ones not yet available are locked at their unlock level.
 * Picking an inventory entry writes it into the slot index remembered from the first click, clears
 * that skill from any other slot, then closes the inventory and rebuilds both rows. A list of
 * "new" keys, holding both item ids and slot names, is filled at level-up; each marker disappears
 * once its slot is hovered. SetTerminator must run before Init, the clicks or paging, since all of
 * them read the stored unit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;
using UnityEngine;

namespace EvteLio.SpaceHulk.GUI {
    public class UnitSkillsScreen : MonoBehaviour {
        /// <summary>
        /// Prefix for slot keys in newItems: the first skill slot is "SkillSlot1", the second
        /// "SkillSlot2".
        /// </summary>
        private const string SkillSlotName = "SkillSlot";

        [SerializeField]
        private GameObject contents;

        [SerializeField]
        private GameObject inventorySlotsContainer;

        /// <summary>
        /// Top row with one entry per skill slot in slot order; a slot's list index is the index
        /// passed to SetSelectedSkill when duplicates are cleared.
        /// </summary>
        [SerializeField]
        private List<UnitLoadoutSlot> skillSlots;

        /// <summary>
        /// Inventory page slots; their count is the page size used for paging.
        /// </summary>
        [SerializeField]
        private List<UnitLoadoutSlot> inventorySlots;

        [SerializeField]
        private UILabel slotNameLabel;

        [SerializeField]
        private UILabel slotDescriptionLabel;

        [SerializeField]
        private StatsTooltip tooltip;

        [SerializeField]
        private GameObject pageLeftButton;
        [SerializeField]
        private GameObject pageRightButton;

        private GeneratedUnit terminator;

        /// <summary>
        /// Keys flagged as new, both item ids and slot keys. UpdateNewItems fills it, SetTerminator
        /// empties it for each unit, and hovering a slot removes that slot's key.
        /// </summary>
        private List<string> newItems = new List<string>();

        /// <summary>
        /// Category the inventory currently shows; None hides the inventory container.
        /// </summary>
        private UnitLoadoutSlot.Category selectedCategory;

        /// <summary>
        /// Zero-based index of the top slot that the next inventory pick fills; OnSlotButtonPressed
        /// sets it.
        /// </summary>
        private int itemIndex;

        /// <summary>
        /// Current page and last page index, both zero-based; pageMax 0 means a single page with
        /// the arrows hidden.
        /// </summary>
        private int pageIndex;
        private int pageMax;

        public Action OnWeaponClicked;

        /// <summary>
        /// Tags every top slot as Skills so that clicking one opens the skills inventory, then
        /// closes the inventory and rebuilds the rows.
        /// </summary>
        public void Init() {
            foreach (UnitLoadoutSlot loadoutSlot in skillSlots) {
                loadoutSlot.SetCategory(UnitLoadoutSlot.Category.Skills);
            }
            SetInventoryCategory(UnitLoadoutSlot.Category.None);
            UpdateLoadout();
        }

        private void Update() {
            // A right click anywhere closes the inventory while this component receives Update
            // calls.
            if (Input.GetMouseButtonDown(1)) {
                SetInventoryCategory(UnitLoadoutSlot.Category.None);
                UpdateLoadout();
            }
        }

        /// <summary>
        /// The page count is reset to 0 before the category is reapplied, so SetInventoryItems
        /// recomputes it from the item count and the inventory restarts on page 0.
        /// </summary>
        private void UpdateLoadout() {
            InitSlots(skillSlots, GeneratedUnit.ItemType.Skill, SkillSlotName, "MENU_TEXT_LOADOUT_SLOT_SKILL");
            SetInventoryPageAmount(0);
            SetInventoryCategory(selectedCategory);
        }

        /// <summary>
        /// Walks the unit's selected ids rather than the slot list. Entries within the unlocked
        /// count show their item. Later entries show as locked with an unlock level, or are hidden
        /// when that level is -1. Example: 2 unlocked slots and 4 ids fill slots 0 and 1 and lock
        /// slots 2 and 3. Slot objects beyond the id count stay visible as empty after clearSlots.
        /// </summary>
        private void InitSlots(List<UnitLoadoutSlot> itemSlots, GeneratedUnit.ItemType itemType, string itemSlotName, string itemSlotTitleId) {
            clearSlots(itemSlots, false);

            int maxItemSlots = terminator.GetItemSlotsAmount(itemType);

            string[] itemIds = terminator.SelectedItems(itemType);
            for (int itemSlotIndex = 0; itemSlotIndex < itemIds.Length; itemSlotIndex++) {
                if (itemSlots.Count < itemSlotIndex + 1) {
                    break; // this only happens with corrupt input probably
                }
                UnitLoadoutSlot itemSlot = itemSlots[itemSlotIndex];

                // This local is 1-based and separate from the itemIndex field; it builds the slot
                // key, e.g. "SkillSlot1" for the first slot.
                int itemIndex = itemSlotIndex + 1;
                if (itemSlotIndex >= maxItemSlots) {
                    int getUnlockLevelItemSlot = terminator.GetUnlockLevelItemSlot(itemType, itemIndex);
                    if (getUnlockLevelItemSlot == -1) {
                        itemSlot.gameObject.SetActive(false);
                    } else {
                        itemSlot.gameObject.SetActive(true);
                        itemSlot.SetLocked(true, getUnlockLevelItemSlot);

                        // Swaps in only the slot title and keeps the description the slot already
                        // holds after clearSlots.
                        itemSlot.SetText(itemSlotTitleId, itemSlot.DescriptionID);
                    }

                    continue;
                }

                string itemId = itemIds[itemSlotIndex];
                SetSlotData(itemSlot, terminator.GetItemData(itemType, itemId), false);
                SetNew(itemSlot, itemSlotName + itemIndex);
            }
        }

        /// <summary>
        /// Resets each slot to empty, unequipped and unlocked; hide decides whether the slot stays
        /// visible.
        /// </summary>
        private void clearSlots(List<UnitLoadoutSlot> slots, bool hide) {
            foreach (UnitLoadoutSlot slot in slots) {
                SetSlotEmpty(slot);
                slot.SetEquipped(false);
                slot.SetLocked(false, 0);
                slot.gameObject.SetActive(!hide);
            }
        }
        private void clearInventorySlots() {
            clearSlots(inventorySlots, false);
        }

        /// <summary>
        /// Shows the slot with the given item and text and clears its empty and new flags; callers
        /// set the new marker again afterwards where needed.
        /// </summary>
        private void SetSlotActive(UnitLoadoutSlot slot, string itemId, string sprite,
                                   string titleId, string descId) {
            slot.gameObject.SetActive(true);
            slot.SetItem(itemId, sprite);
            slot.SetText(titleId, descId);
            slot.SetEmpty(false);
            slot.SetNew(false, string.Empty);
        }

        /// <summary>
        /// Uses SetSlotActive for the placeholder look, then marks the slot Empty so that clicks
        /// and tooltips on inventory slots skip it.
        /// </summary>
        private void SetSlotEmpty(UnitLoadoutSlot slot) {
            SetSlotActive(slot, "Empty", "ButtonBorder",
                          "MENU_TEXT_LOADOUT_SLOT_EMPTY", "MENU_TEXT_LOADOUT_SLOT_EMPTY_DESC");

            slot.SetEmpty(true);
        }

        /// <summary>
        /// Relic weapons get their relic icon instead of the normal one; null data either hides the
        /// slot or shows it as empty, depending on hideIfNoData.
        /// </summary>
        private void SetSlotData(UnitLoadoutSlot slot, ItemBaseData data, bool hideIfNoData) {
            if (data != null) {
                string icon = data.GetIcon(WorldModel.Instance.Chapter);
                WeaponKit weapon = data as WeaponKit;
                if (weapon != null && Gain.IsRelicWeapon(WorldModel.Instance.Gains, weapon.Id)) {
                    icon = weapon.GetRelicIcon(WorldModel.Instance.Chapter);
                }

                SetSlotActive(slot, data.Id, icon, data.NameKey, data.Description);
            } else if (hideIfNoData) {
                slot.gameObject.SetActive(false);
            } else {
                SetSlotEmpty(slot);
            }
        }

        /// <summary>
        /// Fills one page from allItems, where page p starts at p times the slot count: with 6
        /// slots, page 1 shows items 6 to 11, and slots past the list end stay empty. Entries whose
        /// id already sits in a top slot are marked equipped, and ids found in newItems get the new
        /// marker.
        /// </summary>
        private void SetInventoryItems(List<ItemBaseData> allItems, List<UnitLoadoutSlot> baseSlots) {
            clearInventorySlots();

            int startIndex = pageIndex * inventorySlots.Count;
            for (int slotIndex = 0; slotIndex < inventorySlots.Count; slotIndex++) {
                if (startIndex + slotIndex >= allItems.Count) {
                    break;
                }
                UnitLoadoutSlot inventorySlot = inventorySlots[slotIndex];

                ItemBaseData data = null;
                if (allItems.Count - 1 >= (startIndex + slotIndex)) {
                    data = allItems[startIndex + slotIndex];
                }

                SetSlotData(inventorySlot, data, false);

                if (!(baseSlots == null)) {
                    if (!inventorySlot.Empty && baseSlots.Find(s => s.ItemID == inventorySlot.ItemID) != null) {
                        inventorySlot.SetEquipped(true);
                    }
                }

                if (data != null && IsItemNew(data.Id)) {
                    inventorySlot.SetNew(true, data.Id);
                }
            }

            // The page count is set only while pageMax is 0, as ceil(items / slots) - 1: 14 items
            // over 6 slots gives pageMax 2, meaning pages 0, 1 and 2. Paging therefore keeps the
            // count instead of recomputing it.
            if (allItems.Count > inventorySlots.Count && pageMax == 0) {
                SetInventoryPageAmount((int)Mathf.Ceil((float)allItems.Count / (float)inventorySlots.Count) - 1);
            }
        }

        /// <summary>
        /// Must run after SetInventoryItems, since it reads the ids the page shows; any shown item
        /// missing from availableItems is locked at the unit's unlock level for that item.
        /// </summary>
        private void SetInventoryItemLocks(GeneratedUnit unit, List<ItemBaseData> availableItems) {
            foreach (UnitLoadoutSlot itemSlot in inventorySlots) {
                UnitLoadoutSlot slot = itemSlot;
                if (slot.Empty) {
                    continue;
                }

                ItemBaseData item = availableItems.Find(m_item => m_item.Id == slot.ItemID);
                if (item == null) {
                    slot.SetLocked(true, unit.GetUnlockLevelItem(slot.ItemID));
                }
            }
        }

        /// <summary>
        /// allItems fills the page and availableItems decides the locks, both for the current
        /// chapter.
        /// </summary>
        private void SetItemSlots(GeneratedUnit.ItemType itemType, List<UnitLoadoutSlot> slots) {
            List<ItemBaseData> allItems = terminator.GetAllItems(itemType, WorldModel.Instance.Chapter);
            List<ItemBaseData> availableItems = terminator.GetAvailableItems(itemType, WorldModel.Instance.Chapter);
            SetInventoryItems(allItems.Cast<ItemBaseData>().ToList(), slots);
            SetInventoryItemLocks(terminator, availableItems.Cast<ItemBaseData>().ToList());
        }

        private void SetSkillItemSlots() {
            SetItemSlots(GeneratedUnit.ItemType.Skill, skillSlots);
        }

        /// <summary>
        /// Rebuilds the inventory for cat without touching pageIndex, which lets the page buttons
        /// reuse this method; only Skills fills the slots, and other categories leave them empty.
        /// </summary>
        private void SetInventoryCategory(UnitLoadoutSlot.Category cat) {
            selectedCategory = cat;
            clearInventorySlots();
            foreach (UnitLoadoutSlot slot in inventorySlots) {
                slot.SetCategory(cat);
            }

            if (selectedCategory == UnitLoadoutSlot.Category.Skills) {
                SetSkillItemSlots();
            }

            //Disable inventoryslot container if no category is selected
            if (selectedCategory == UnitLoadoutSlot.Category.None) {
                inventorySlotsContainer.SetActive(false);
            } else {
                inventorySlotsContainer.SetActive(true);
            }
        }

        /// <summary>
        /// Only the Skills category writes to the unit; with None or any other category the call
        /// does nothing.
        /// </summary>
        private void SelectItem(UnitLoadoutSlot.Category category, string itemId, int itemIndex) {
            if (category == UnitLoadoutSlot.Category.Skills) {
                terminator.SetSelectedSkill(itemIndex, itemId);
            }
        }

        /// <summary>
        /// The arrows appear only when there is more than one page.
        /// </summary>
        private void SetInventoryPageAmount(int max) {
            pageMax = max;
            pageIndex = 0;

            pageLeftButton.SetActive(max > 0);
            pageRightButton.SetActive(max > 0);
        }

        private void SetNew(UnitLoadoutSlot slot, string item) {
            slot.SetNew(IsItemNew(item), item);
        }

        /// <summary>
        /// Drops new markers left from the previous unit. For a unit with a level-up, it then marks
        /// this level's unlocks as new and queues notifications before rebuilding the rows.
        /// </summary>
        public void SetTerminator(GeneratedUnit unit) {
            terminator = unit;
            ClearNewItems();
            if (terminator.HasLevelUp) {
                UpdateNewItems(true);
            }

            UpdateLoadout();
        }

        /// <summary>
        /// Only resets the category; the next Init or UpdateLoadout applies it.
        /// </summary>
        public void ClearState() {
            selectedCategory = UnitLoadoutSlot.Category.None;
        }

        public void SetActive(bool on) {
            contents.SetActive(on);
        }

        public bool Active() {
            return contents.activeSelf;
        }

        // CLIENT BUTTON HANDLERS BELOW
        private void OnSlotButtonPressed(MonoBehaviour sender) {
            UnitLoadoutSlot slot = sender.GetComponent<UnitLoadoutSlot>();
            if (slot.Locked) {
                return;
            }

            // Needs the slot's GameObject name to end in its 1-based number, for example
            // "Slot3" gives index 2. Any other name makes int.Parse throw.
            itemIndex = int.Parse(slot.name.Replace("Slot", string.Empty)) - 1;

            // Opens the inventory for the clicked slot's category; UpdateLoadout then rebuilds the
            // rows and returns to page 0. SetEquipped comes last because the rebuild clears the
            // equipped highlight.
            SetInventoryCategory(slot.ItemCategory);
            UpdateLoadout();
            slot.SetEquipped(true);
        }

        private void OnInventorySlotButtonPressed(MonoBehaviour sender) {
            UnitLoadoutSlot slot = sender.GetComponent<UnitLoadoutSlot>();
            if (slot.Locked || slot.Empty) {
                return;
            }

            List<UnitLoadoutSlot> slots = skillSlots;

            // must check if slot is unique (if it is in the originalSlot list)
            // remove any previous slot that his this related slot
            foreach (UnitLoadoutSlot s in slots) {
                if (s.ItemID == slot.ItemID) {
                    // Example: a skill shown in slot 0 and picked for slot 2 clears index 0 here,
                    // then the call below fills index 2.
                    SelectItem(selectedCategory, string.Empty, slots.IndexOf(s));
                }
            }

            // Uses selectedCategory, so it must run before the category is reset to None below,
            // which would make SelectItem do nothing.
            SelectItem(selectedCategory, slot.ItemID, itemIndex);

            AudioHandler.Instance.PlayAudio(GUIAudio.Instance.TerminatorConfigurationSfx);

            tooltip.HideTooltip();
            // Closing the inventory and rebuilding shows the new selection, and GameScreen is
            // notified only after the unit and rows are updated.
            SetInventoryCategory(UnitLoadoutSlot.Category.None);
            UpdateLoadout();

            GameScreen.Instance.CallUnitInventoryUpdate();
        }

        private void OnSlotEnter(MonoBehaviour sender) {
            UnitLoadoutSlot slot = sender.GetComponent<UnitLoadoutSlot>();
            // Empty inventory slots get no tooltip, while empty top slots still do.
            if (inventorySlots.Contains(slot) && slot.Empty) {
                return;
            }

            // Removing the key from newItems keeps the marker off after later rebuilds, not only
            // on this slot object.
            if (slot.New) {
                SetItemOld(slot.NewID);
                slot.SetNew(false, string.Empty);
            }

            string title = Localizer.GetText(slot.TitleID);
            string desc = Localizer.GetText(slot.DescriptionID);

            // Locked slots replace the description with the unlock-level text, formatted with
            // slot.UnlockLevel.
            if (slot.Locked) {
                desc = Localizer.GetText("MENU_TEXT_LOADOUT_TOOLTIP_UNLOCKEDATLEVEL");
                desc = string.Format(desc, slot.UnlockLevel);
            } else if (slot.ItemCategory == UnitLoadoutSlot.Category.Weapons) {
                string extras = string.Empty;
                foreach (Gain gain in WorldModel.Instance.Gains) {
                    WeaponBuff buff = gain.AsWeaponBuff();
                    if (buff == null) {
                        continue;
                    }
                    if (buff.WeaponId == slot.ItemID) {
                        extras += buff.Desc + "\n";
                    }
                }
                desc = extras + "\n" + desc;
            }

            tooltip.ShowTooltip(title, desc, slot, false);
            tooltip.SetNextToScreenSpace(sender.gameObject);
        }

        private void OnSlotLeave(MonoBehaviour sender) {
            tooltip.HideTooltip();
        }

        /// <summary>
        /// Pages wrap around: with pageMax 2, going right from page 2 returns to page 0, and going
        /// left from page 0 goes to page 2. SetInventoryCategory redraws without resetting the
        /// page.
        /// </summary>
        private void OnPageRightPressed(MonoBehaviour sender) {
            pageIndex++;
            if (pageIndex > pageMax) {
                pageIndex = 0;
            }

            SetInventoryCategory(selectedCategory);
        }

        private void OnPageLeftPressed(MonoBehaviour sender) {
            pageIndex--;
            if (pageIndex < 0) {
                pageIndex = pageMax;
            }

            SetInventoryCategory(selectedCategory);
        }

        private bool IsItemNew(string item) {
            return newItems.Contains(item);
        }

        private void SetItemOld(string item) {
            newItems.Remove(item);
        }

        private void UpdateNewItems(bool sendNotification) {
            // Reads the level entry at Level - 1 for the unit's SHID and marks its skills and
            // every current skill slot key as new. It also marks the slot key numbered by that
            // level's skill slot count. Example: a count of 3 adds "SkillSlot3".
            int currentUnitLevel = terminator.Level - 1;

            UnitLevel unitLevel = UnitLevelsLoader.Instance.Units[terminator.PlayerUnit.SHID].GetUnitLevel(currentUnitLevel);

            AddSkillsToNewList(unitLevel.GetAvailableSkills(WorldModel.Instance.Chapter),
                               terminator.SkillAmount, SkillSlotName, sendNotification, "MENU_TEXT_LOADOUT_UNLOCK_SKILL");

            int availableEquipmentSlots = unitLevel.GetSkillSlots(WorldModel.Instance.Chapter);
            // empty slot
            if (availableEquipmentSlots != 0) {
                newItems.Add(SkillSlotName + availableEquipmentSlots);
            }
        }

        /// <summary>
        /// Every id is added, while slot keys 1 to slotAmount are added only if not already
        /// present. For notifications the id is looked up as a skill first, then as a weapon kit.
        /// An id found in neither is logged and gets no notification, though it stays in newItems.
        /// </summary>
        private void AddSkillsToNewList(List<string> items, int slotAmount, string baseSlotName, bool sendNotification, string notificationTitle) {
            foreach (string itemId in items) {
                newItems.Add(itemId);

                for (int i = 0; i < slotAmount; ++i) {
                    string slotName = baseSlotName + (i + 1);
                    if (!newItems.Contains(slotName)) {
                        newItems.Add(slotName);
                    }
                }

                if (sendNotification) {
                    ItemBaseData data = null;
                    if (SkillDataLoader.Instance.ContainsSkill(itemId)) {
                        data = SkillDataLoader.Instance.GetSkill(itemId);
                    } else { // weapon
                        data = WeaponKitsLoader.Instance.GetWeaponKit(itemId);
                    }

                    if (data == null) {
                        Debug.LW("Item not found: " + itemId);
                        continue;
                    }
                    SendNotification(notificationTitle, data.LocalizedName);
                }
            }
        }

        /// <summary>
        /// Both keys are localized here and queued as a level-up unlock notification.
        /// </summary>
        private void SendNotification(string titleId, string itemNameId) {
            LevelUpNotification.Instance.Queue(Localizer.GetText(titleId), Localizer.GetText(itemNameId), LevelUpNotification.NotificationType.LevelUpUnlock);
        }

        private void ClearNewItems() {
            newItems.Clear();
        }
    }

}
