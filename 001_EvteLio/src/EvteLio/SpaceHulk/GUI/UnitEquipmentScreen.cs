/*
 * Drives the equipment part of a unit's loadout screen. It shows a row of equipment slots with
 * what the assigned unit has selected, and an inventory panel listing equipment items with locked,
 * equipped and new markers. SetTerminator stores the unit, rebuilds the new-item keys when the
 * unit has a level-up, then calls UpdateLoadout. UpdateLoadout refills the slot row and re-applies
 * the selected category through SetInventoryCategory, which fills or hides the panel. Pressing a
 * slot records its index and opens the panel; picking an inventory item writes it into that index
 * on the unit, vacates other slots holding it, closes the panel and redraws. The shared newItems
 * list holds item ids and slot keys; hovering removes a mark and each redraw draws the marks that
 * remain.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GarroTix.NetworkedCombatSystem;
using System.Linq;
using GarroTix.NetworkedCombatSystem.Model;

namespace EvteLio.SpaceHulk.GUI
{
    public class UnitEquipmentScreen : MonoBehaviour
    {
        /// <summary>
        /// Prefix for the new-item keys of equipment slots; a 1-based slot number is appended, so
        /// slot index 0 matches "EquipmentSlot1".
        /// </summary>
        private const string EquipmentSlotName = "EquipmentSlot";

        [SerializeField]
        GameObject contents;
        [SerializeField]
        GameObject equipmentSlotsContainer;
        [SerializeField]
        GameObject inventorySlotsContainer;
        [SerializeField]
        List<UnitLoadoutSlot> equipmentSlots;
        [SerializeField]
        List<UnitLoadoutSlot> inventorySlots;
        [SerializeField]
        UILabel slotNameLabel;
        [SerializeField]
        UILabel slotDescriptionLabel;
        [SerializeField]
        StatsTooltip tooltip;

        /// <summary>
        /// Unit being edited; set by SetTerminator and read by every refresh path, which is why
        /// Update does nothing until it is assigned.
        /// </summary>
        private GeneratedUnit terminator;
        /// <summary>
        /// Category the inventory panel is showing, where None means the panel is closed;
        /// UpdateLoadout re-applies it, so it survives redraws.
        /// </summary>
        private UnitLoadoutSlot.Category selectedCategory;
        /// <summary>
        /// Zero-based index of the equipment slot pressed last; it is the target slot when an
        /// inventory item is picked.
        /// </summary>
        private int itemIndex;

        /// <summary>
        /// Keys to mark as new, both item ids and slot keys built from EquipmentSlotName; filled on
        /// level-up and emptied one entry at a time as slots are hovered.
        /// </summary>
        private List<string> newItems = new List<string>();

	    public System.Action OnWeaponClicked;

        public void Init()
        {
            foreach(UnitLoadoutSlot slot in this.equipmentSlots)
            {
                slot.SetCategory(UnitLoadoutSlot.Category.Equipment);
            }

            this.SetInventoryCategory(UnitLoadoutSlot.Category.None);
            // UpdateLoadout reads terminator, so SetTerminator must have run before Init is
            // called.
            this.UpdateLoadout();
        }

        private void Update()
        {
            if (terminator == null)
            {
                return;
            }

            // A right-click closes the inventory panel and redraws the slot row, which also drops
            // the equipped highlight set by OnSlotButtonPressed.
            if (Input.GetMouseButtonDown(1))
            {
                this.SetInventoryCategory(UnitLoadoutSlot.Category.None);
				UpdateLoadout();
            }
        }

        private void UpdateLoadout()
        {
            // Equipment
            if (terminator.CanUseEquipment())
            {
                equipmentSlotsContainer.SetActive(true);
                this.InitSlots(equipmentSlots, GeneratedUnit.ItemType.Equipment, EquipmentSlotName, "MENU_TEXT_LOADOUT_SLOT_EQUIPMENT");
            }
            else
            {
                equipmentSlotsContainer.SetActive(false);
                // Equipment is the only category SetInventoryCategory fills here, so with the row
                // hidden the category falls back to None and the call below closes the panel.
                if(this.selectedCategory == UnitLoadoutSlot.Category.Equipment)
                {
                    this.selectedCategory = UnitLoadoutSlot.Category.None;
                }
            }

            // Rebuilds the inventory panel for the current category, or hides it when the category
            // is None.
            SetInventoryCategory(selectedCategory);
        }

        void InitSlots(List<UnitLoadoutSlot> itemSlots, GeneratedUnit.ItemType itemType, string itemSlotName, string itemSlotTitleId)
        {
            // Resets every slot to empty, unequipped, unlocked and visible before refilling, so
            // slots past selectedItems.Length stay as visible empty slots.
            this.clearSlots(itemSlots, false);

            int slotAmount = terminator.GetItemSlotsAmount(itemType);
            string[] selectedItems = terminator.SelectedItems(itemType);

            // Walks the unit's selected-item array and stops when the slots run out. Example:
            // slotAmount 2, four entries and three slots fill indexes 0 and 1, treat index 2 as
            // locked slot 3, and break at index 3.
            for (int slotIndex = 0; slotIndex < selectedItems.Length; slotIndex++)
            {
                if (itemSlots.Count < slotIndex + 1)
                {
                    break;
                }

                UnitLoadoutSlot slot = itemSlots[slotIndex];
                int parseId = slotIndex + 1;

                // Entries past the usable slot count are locked. An unlock level of -1 hides the
                // slot; any other level shows it locked, with that level and the generic slot
                // title.
                if (slotIndex >= slotAmount)
                {
                    // out of bounds, locked slot
                    int unlockLevel = terminator.GetUnlockLevelItemSlot(itemType, parseId);

                    if (unlockLevel == -1)
                    {
                        slot.gameObject.SetActive(false);
                    }
                    else
                    {
                        slot.gameObject.SetActive(true);
                        slot.SetLocked(true, unlockLevel);
                        slot.SetText(itemSlotTitleId, slot.DescriptionID);
                    }
                }
                else
                {
                    string slotItemId = selectedItems[slotIndex];
                    // If GetItemData returns null, the slot is drawn as the empty placeholder.
                    this.SetSlotData(slot, terminator.GetItemData(itemType, slotItemId), false);

                    // Runs after SetSlotData, which clears the new flag, so the mark depends only
                    // on the slot key. For example, index 1 checks "EquipmentSlot2".
                    this.SetNew(slot, itemSlotName + parseId);
                }
            }
        }

        #region LOADOUT SLOTS UI

        /// <summary>
        /// Returns each slot to the empty placeholder and clears its equipped and locked flags;
        /// hide decides whether the slots stay visible.
        /// </summary>
        private void clearSlots(List<UnitLoadoutSlot> slots, bool hide)
        {
            foreach (UnitLoadoutSlot slot in slots)
            {
                SetSlotEmpty(slot);
                slot.SetEquipped(false);
                slot.SetLocked(false, 0);
                slot.gameObject.SetActive(!hide);
            }
        }

        private void clearInventorySlots()
        {
            this.clearSlots(this.inventorySlots, false);
        }

        /// <summary>
        /// Shows the slot with the given item and texts, and clears its empty and new flags so
        /// nothing carries over from an earlier fill.
        /// </summary>
        private void SetSlotActive(UnitLoadoutSlot slot, string itemId, string sprite, string titleId, string descId)
        {
            slot.gameObject.SetActive(true);
            slot.SetItem(itemId, sprite);
            slot.SetText(titleId, descId);
            slot.SetEmpty(false);
            slot.SetNew(false, string.Empty);
        }

        private void SetSlotEmpty(UnitLoadoutSlot slot)
        {
            // SetSlotActive sets the empty flag to false, so it is set back to true after the
            // placeholder content is applied.
            SetSlotActive(slot, "Empty", "ButtonBorder", "MENU_TEXT_LOADOUT_SLOT_EMPTY", "MENU_TEXT_LOADOUT_SLOT_EMPTY_DESC");
            slot.SetEmpty(true);
        }

        /// <summary>
        /// With data, the slot gets the data's id, name key, description and its icon for the
        /// current chapter. Null data hides the slot or draws the empty placeholder, depending on
        /// hideIfNoData.
        /// </summary>
        private void SetSlotData(UnitLoadoutSlot slot, ItemBaseData data, bool hideIfNoData)
        {
            if(data != null)
            {
                string sprite = data.GetIcon(WorldModel.Instance.Chapter);
                this.SetSlotActive(slot, data.Id, sprite, data.NameKey, data.Description);
            }
            else
            {
                if(hideIfNoData)
                {
                    slot.gameObject.SetActive(false);
                }
                else
                {
                    this.SetSlotEmpty(slot);
                }
            }
        }

        /// <summary>
        /// Fills inventory slots in list order. Items past the slot count are not shown, and slots
        /// past the item count stay empty. Example: 3 items and 5 slots fill slots 0 to 2 and leave
        /// 3 and 4 empty.
        /// </summary>
        private void SetInventoryItems(List<ItemBaseData> allItems, List<UnitLoadoutSlot> baseSlots)
        {
            this.clearInventorySlots();

            for (int i = 0; i < this.inventorySlots.Count; i++)
            {
                UnitLoadoutSlot inventorySlot = this.inventorySlots[i];

                ItemBaseData item = null;
                if (allItems.Count - 1 >= i)
                {
                    item = allItems[i];
                }

                this.SetSlotData(inventorySlot, item, false);

                // An item whose id already sits in one of baseSlots is marked as equipped.
                if (!inventorySlot.Empty && baseSlots != null)
                {
                    UnitLoadoutSlot isEquipped = baseSlots.Find(s => s.ItemID == inventorySlot.ItemID);
                    if (isEquipped != null)
                    {
                        inventorySlot.SetEquipped(true);
                    }
                }

                if (item != null)
                {
                    if(this.IsItemNew(item.Id))
                    {
                        inventorySlot.SetNew(true, item.Id);
                    }
                }
            }
        }

        /// <summary>
        /// Must run after SetInventoryItems because it reads each slot's ItemID. Every shown item
        /// missing from availableItems is locked at the unit's unlock level for that item.
        /// </summary>
        private void SetInventoryItemLocks(GeneratedUnit unit, List<ItemBaseData> availableItems)
        {
            foreach (UnitLoadoutSlot slot in this.inventorySlots)
            {
                if (!slot.Empty)
                {
                    ItemBaseData availableInSlot = availableItems.Find(item => item.Id == slot.ItemID);
                    if (availableInSlot == null)
                    {
                        slot.SetLocked(true, unit.GetUnlockLevelItem(slot.ItemID));
                    }
                }
            }
        }

        private void SetItemSlots(GeneratedUnit.ItemType itemType, List<UnitLoadoutSlot> slots)
        {
            // inventory is the full list to show and available is what the unit can pick now;
            // items in the first but not the second become locked slots.
            List<ItemBaseData> inventory = terminator.GetAllItems(itemType, WorldModel.Instance.Chapter);
            List<ItemBaseData> available = terminator.GetAvailableItems(itemType, WorldModel.Instance.Chapter);
			
			this.SetInventoryItems(inventory.ToList<ItemBaseData>(), slots);
            this.SetInventoryItemLocks(terminator, available.ToList<ItemBaseData>());
        }

        private void SetEquipmentItemSlots()
        {
            SetItemSlots(GeneratedUnit.ItemType.Equipment, equipmentSlots);
        }

        #endregion

        private void SetInventoryCategory(UnitLoadoutSlot.Category cat)
        {
            selectedCategory = cat;
            // Clears the panel before filling it, so switching category never leaves items from
            // the previous one.
            this.clearInventorySlots();

            foreach (UnitLoadoutSlot slot in this.inventorySlots)
            {
                slot.SetCategory(cat);
            }

            // Equipment is the only category filled here; None hides the panel below.
            if (selectedCategory == UnitLoadoutSlot.Category.Equipment)
            {
                this.SetEquipmentItemSlots();
            }

            if (selectedCategory == UnitLoadoutSlot.Category.None)
            {
                inventorySlotsContainer.SetActive(false);
            }
            else
            {
                inventorySlotsContainer.SetActive(true);
            }
        }

        private void SelectItem(UnitLoadoutSlot.Category category, string itemId, int itemIndex)
        {
            // Writes only for the Equipment category. The itemIndex parameter, not the field,
            // picks the slot, and callers pass an empty id to vacate a slot.
            if (category == UnitLoadoutSlot.Category.Equipment)
            {
                terminator.SetSelectedEquipment(itemIndex, itemId);
            }
        }

        private void SetNew(UnitLoadoutSlot slot, string item)
        {
            slot.SetNew(this.IsItemNew(item), item);
        }

        public void SetTerminator(GeneratedUnit unit)
        {
            terminator = unit;
            // Drops the previous unit's marks. New marks are rebuilt, with notifications, when the
            // unit has a level-up, and before UpdateLoadout so the redraw shows them.
            ClearNewItems();

            if (terminator.HasLevelUp)
            {
                this.UpdateNewItems(true);
            }

            UpdateLoadout();
        }

        public void ClearState()
        {
            // Resets the category without redrawing; the change shows on the next UpdateLoadout.
            selectedCategory = UnitLoadoutSlot.Category.None;
        }

        public void SetActive(bool on)
        {
            contents.SetActive(on);
        }

        public bool Active()
        {
            return contents.activeSelf;
        }

        // Slots (equipment selection)
        void OnSlotButtonPressed(MonoBehaviour sender)
        {
            UnitLoadoutSlot slot = sender.GetComponent<UnitLoadoutSlot>();
            if (slot.Locked)
            {
                return;
            }

            // The slot's object name must turn into an integer once "Slot" is removed, or
            // int.Parse throws. For example, "Slot3" gives itemIndex 2.
            this.itemIndex = (int.Parse(slot.name.Replace("Slot", string.Empty)) - 1);
            this.SetInventoryCategory(slot.ItemCategory);
            this.UpdateLoadout();
            // Set after UpdateLoadout, because its InitSlots clears every equipped flag; this
            // keeps the pressed slot highlighted while the panel is open.
            slot.SetEquipped(true);
        }

        // Inventory (item selection)
        void OnInventorySlotButtonPressed(MonoBehaviour sender)
        {
            UnitLoadoutSlot inventorySlot = sender.GetComponent<UnitLoadoutSlot>();
            if(inventorySlot.Locked || inventorySlot.Empty)
            {
                return;
            }

            // Find other equipment slots with same item and clear that slot.
            List<UnitLoadoutSlot> slots = equipmentSlots;
            // Tarantula sentry guns count as one group: picking one vacates every slot holding any
            // of them, not only slots with the same id.
            bool isSelectedItemTarantulaSentryGun = WeaponKitHelper.IsTarantulaSentryGun(inventorySlot.ItemID);
            
            for (int index = 0; index < slots.Count; ++index)
            {
                var slot = slots[index];
                
                if (slot.ItemID == inventorySlot.ItemID || 
                    (isSelectedItemTarantulaSentryGun && WeaponKitHelper.IsTarantulaSentryGun(slot.ItemID)))
                {
                    // Vacates each slot already holding the item, so the item ends up in one slot.
                    // Example: with slots [A, B, empty], slot 3 pressed and A picked, index 0 is
                    // cleared and then index 2 gets A.
                    SelectItem(selectedCategory, string.Empty, index);
                }
            }

            // Must run while selectedCategory is still Equipment; after the reset below,
            // SelectItem would ignore the call.
            SelectItem(selectedCategory, inventorySlot.ItemID, itemIndex);

            AudioHandler.Instance.PlayAudio(GUIAudio.Instance.TerminatorConfigurationSfx);

            tooltip.HideTooltip();
            // The panel is closed before UpdateLoadout, so the redraw rebuilds the row without
            // reopening the panel.
            this.SetInventoryCategory(UnitLoadoutSlot.Category.None);
            this.UpdateLoadout();
            GameScreen.Instance.CallUnitInventoryUpdate();
        }

        void OnSlotEnter(MonoBehaviour sender)
        {
            UnitLoadoutSlot slot = sender.GetComponent<UnitLoadoutSlot>();

            // Empty inventory slots get no tooltip, but empty equipment slots still show the
            // empty-slot text.
            if (inventorySlots.Contains(slot) && slot.Empty)
            {
                return;
            }

            // Hovering consumes the new mark, both in newItems and on the slot.
            if(slot.New)
            {
                this.SetItemOld(slot.NewID);
                slot.SetNew(false, string.Empty);
            }

            string title = Localizer.GetText(slot.TitleID);
            string desc = Localizer.GetText(slot.DescriptionID);

            // A locked slot replaces its description with the unlock-level text, with
            // slot.UnlockLevel filled in.
            if(slot.Locked)
            {
                desc = Localizer.GetText("MENU_TEXT_LOADOUT_TOOLTIP_UNLOCKEDATLEVEL");
                desc = string.Format(desc, slot.UnlockLevel);
            }
            else
            {
                // Weapon slots list the text of each matching weapon buff on its own line, then a
                // blank line, then the description. Example: buffs X and Y give "X\nY\n\n" plus
                // the description; with no buffs, only a leading newline is added.
                if (slot.ItemCategory == UnitLoadoutSlot.Category.Weapons)
                {
                    string buffs = string.Empty;
                    
                    foreach (Gain gain in WorldModel.Instance.Gains)
                    {
                        WeaponBuff weaponBuff = gain.AsWeaponBuff();

                        if (weaponBuff == null)
                        {
                            continue;
                        }
                            
                        if (weaponBuff.WeaponId == slot.ItemID)
                        {
                            buffs += weaponBuff.Desc + "\n";
                        }
                    }

                    desc = buffs + "\n" + desc;
                }
            }

            tooltip.ShowTooltip(title, desc, slot, false);
            tooltip.SetNextToScreenSpace(sender.gameObject);
        }

        void OnSlotLeave(MonoBehaviour sender)
        {
            tooltip.HideTooltip();
        }

        #region NEW ITEMS

        bool IsItemNew(string item)
        {
            return this.newItems.Contains(item);
        }

        void SetItemOld(string item)
        {
            this.newItems.Remove(item);
        }

        void UpdateNewItems(bool sendNotification)
        {
            // Level data is looked up by the unit's SHID at Level - 1, so level 3 reads entry 2.
            int coreLevel = terminator.Level - 1;
            UnitLevel unit_level = UnitLevelsLoader.Instance.Units[terminator.PlayerUnit.SHID].GetUnitLevel(coreLevel);

            // equipments
            this.AddSkillsToNewList(unit_level.GetAvailableEquipment(WorldModel.Instance.Chapter), terminator.EquipmentAmount, EquipmentSlotName, sendNotification, "MENU_TEXT_LOADOUT_UNLOCK_EQUIPMENT");

            // Equipment slot
            int equipmentSlots = unit_level.GetEquipmentSlots(WorldModel.Instance.Chapter);
            // A nonzero value N adds key "EquipmentSlotN", the same key InitSlots builds for slot
            // index N - 1. For example, 3 marks the third slot.
            if (equipmentSlots != 0)
            {
                newItems.Add(EquipmentSlotName + equipmentSlots);                
            }
        }

        /// <summary>
        /// Adds each item id, plus the keys for slots 1 to slotAmount that are not yet present, so
        /// any newly available item marks every current slot. Example: slotAmount 2 adds
        /// "EquipmentSlot1" and "EquipmentSlot2" once.
        /// </summary>
        void AddSkillsToNewList(List<string> items, int slotAmount, string baseSlotName, bool sendNotification, string notificationTitle)
        {
            foreach (string item in items)
            {
                this.newItems.Add(item);
                for (int i = 0; i < slotAmount; ++i)
                {
                    string slotName = baseSlotName + (i + 1);

                    if (!this.newItems.Contains(slotName))
                    {
                        this.newItems.Add(slotName);
                    }
                }

                if (sendNotification)
                {
                    ItemBaseData foundItem = null;
                    
                    // Skill data is checked first and other ids are looked up as weapon kits; an
                    // item found in neither gets no notification.
                    if (SkillDataLoader.Instance.ContainsSkill(item))
                    {
                        foundItem = SkillDataLoader.Instance.GetSkill(item);
                    }
                    else
                    {
                        foundItem = WeaponKitsLoader.Instance.GetWeaponKit(item);
                    }

                    if (foundItem == null)
                    {
                        Debug.LW("Item not found: " + item);
                    }
                    else
                    {
                        this.SendNotification(notificationTitle, foundItem.LocalizedName);
                    }
                }
            }
        }

        void SendNotification(string titleId, string itemNameId)
        {
            // Localizes both ids and queues them as a level-up unlock notification.
            LevelUpNotification.Instance.Queue(Localizer.GetText(titleId), Localizer.GetText(itemNameId), LevelUpNotification.NotificationType.LevelUpUnlock);
        }

        void ClearNewItems()
        {
            this.newItems.Clear();
        }

        #endregion
    }
}
