/*
 * Drives the weapon part of a unit's loadout screen. It shows right-hand, left-hand and shoulder
 * slots with the unit's weapon kits, and an inventory panel listing weapons for the pressed slot.
 * SetTerminator stores the unit, rebuilds the new-item keys on level-up and calls UpdateLoadout.
 * UpdateLoadout redraws the three slots and re-applies the selected category through
 * SetInventoryCategory. Pressing a slot parses its index and opens the panel for that position;
 * picking a weapon vacates other slots holding it, writes it into the chosen slot, closes the
 * panel and redraws. Indexes 0, 1 and 2 stand for right, left and shoulder throughout.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GarroTix.NetworkedCombatSystem;
using System.Linq;
using GarroTix.NetworkedCombatSystem.Model;



namespace EvteLio.SpaceHulk.GUI
{
    public class UnitLoadoutScreen : MonoBehaviour
    {
        /// <summary>
        /// Keys in newItems that mark a whole weapon position as new; UpdateLoadout checks each
        /// slot against its key.
        /// </summary>
        private const string ShoulderWeaponSlotName = "ShoulderSlot";
        private const string RightHandWeaponSlotName = "RightSlot";
        private const string LeftHandWeaponSlotName = "LeftSlot";

        [SerializeField]
        GameObject contents;
        [SerializeField]
        GameObject inventorySlotsContainer;
        [SerializeField]
        UnitLoadoutSlot leftHandSlot;
        [SerializeField]
        UnitLoadoutSlot rightHandSlot;
        [SerializeField]
        UnitLoadoutSlot shoulderSlot;
        [SerializeField]
        List<UnitLoadoutSlot> inventorySlots;
        [SerializeField]
        UILabel slotNameLabel;
        [SerializeField]
        UILabel slotDescriptionLabel;
        [SerializeField]
        StatsTooltip tooltip;

        /// <summary>
        /// Unit being edited; set by SetTerminator and read by UpdateLoadout and the methods that
        /// fill the panel.
        /// </summary>
        private GeneratedUnit terminator;
        private UnitLoadoutSlot.Category selectedCategory;
        /// <summary>
        /// Index of the pressed weapon slot (0 right, 1 left, 2 shoulder), cast to
        /// GeneratedUnit.WeaponSlot when filling the panel and when selecting.
        /// </summary>
        private int itemIndex;

        private List<string> newItems = new List<string>();

        /// <summary>
        /// Invoked each time the Weapons category is applied, including the re-application at the
        /// end of every UpdateLoadout while the panel is open.
        /// </summary>
        public System.Action OnWeaponClicked;

        private void Awake()
        {
            leftHandSlot.SetCategory(UnitLoadoutSlot.Category.Weapons);
            rightHandSlot.SetCategory(UnitLoadoutSlot.Category.Weapons);
            shoulderSlot.SetCategory(UnitLoadoutSlot.Category.Weapons);

            // Starts with the panel closed; the None category reads no unit data, so this works
            // before SetTerminator.
            SetInventoryCategory(UnitLoadoutSlot.Category.None);
        }

        private void Update()
        {
            if(Input.GetMouseButtonDown(1))
            {
                SetInventoryCategory(UnitLoadoutSlot.Category.None);
                UpdateLoadout();
            }
        }

        private void UpdateLoadout()
        {
            // Kit ids are read by position: 0 right hand, 1 left hand, 2 shoulder. If no kit is
            // found, the slot shows the empty placeholder.
            SetSlotData(rightHandSlot, WeaponKitsLoader.Instance.GetWeaponKit(terminator.GetWeaponKitId(0)), false);
            SetSlotData(leftHandSlot, WeaponKitsLoader.Instance.GetWeaponKit(terminator.GetWeaponKitId(1)), false);

            // The shoulder slot is hidden when the unit cannot use shoulder weapons in the current
            // chapter, and its earlier contents are not refilled.
            if (this.terminator.CanUseShoulderWeapons(WorldModel.Instance.Chapter))
            {
                shoulderSlot.gameObject.SetActive(true);
                SetSlotData(shoulderSlot, WeaponKitsLoader.Instance.GetWeaponKit(terminator.GetWeaponKitId(2)), false);
            }
            else
            {
                shoulderSlot.gameObject.SetActive(false);
            }

            // Each redraw drops every highlight; OnSlotButtonPressed sets the pressed one again
            // afterward.
            rightHandSlot.SetEquipped(false);
            leftHandSlot.SetEquipped(false);
            shoulderSlot.SetEquipped(false);

            // New marks come from the position keys and are applied after SetSlotData, which
            // clears the flag.
            SetNew(rightHandSlot, RightHandWeaponSlotName);
            SetNew(leftHandSlot, LeftHandWeaponSlotName);
            SetNew(shoulderSlot, ShoulderWeaponSlotName);

            SetInventoryCategory(this.selectedCategory);
        }

        #region LOADOUT SLOTS UI

        /// <summary>
        /// Returns each slot to the placeholder, unequipped and unlocked; hide decides whether the
        /// slots stay visible.
        /// </summary>
        private void clearSlots(List<UnitLoadoutSlot> slots, bool hide)
        {
            foreach(UnitLoadoutSlot slot in slots)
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
            SetSlotActive(slot, "Empty", "ButtonBorder", "MENU_TEXT_LOADOUT_SLOT_EMPTY", "MENU_TEXT_LOADOUT_SLOT_EMPTY_DESC");
            slot.SetEmpty(true);
        }

        private void SetSlotData(UnitLoadoutSlot slot, ItemBaseData data, bool hideIfNoData)
        {
            if(data != null)
            {
                string sprite = data.GetIcon(WorldModel.Instance.Chapter);

                // A weapon kit that Gain.IsRelicWeapon finds among the world gains uses its relic
                // icon instead of the normal one.
                WeaponKit weaponKit = data as WeaponKit;
                if (weaponKit != null && Gain.IsRelicWeapon(WorldModel.Instance.Gains, weaponKit.Id))
                {
                    sprite = weaponKit.GetRelicIcon(WorldModel.Instance.Chapter);
                }

                SetSlotActive(slot, data.Id, sprite, data.NameKey, data.Description);
            }
            else
            {
                if(hideIfNoData)
                {
                    slot.gameObject.SetActive(false);
                }
                else
                {
                    SetSlotEmpty(slot);
                }
            }
        }

        /// <summary>
        /// Fills inventory slots in order, leaving extra slots empty and unshown items dropped. An
        /// item whose id sits in a base slot is marked equipped, and ids in newItems are marked
        /// new.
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
        /// Runs after SetInventoryItems; each shown item missing from availableItems is locked at
        /// the unit's unlock level for it.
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
            List<ItemBaseData> inventory = terminator.GetAllItems(itemType, WorldModel.Instance.Chapter);
            List<ItemBaseData> available = terminator.GetAvailableItems(itemType, WorldModel.Instance.Chapter);
			
			this.SetInventoryItems(inventory.ToList<ItemBaseData>(), slots);
            this.SetInventoryItemLocks(terminator, available.ToList<ItemBaseData>());
        }

        /// <summary>
        /// Lists weapons for one position, with all three weapon slots passed as base slots, so a
        /// weapon held in any of them, even the other hand, shows as equipped.
        /// </summary>
        private void SetWeaponItemSlots(GeneratedUnit.WeaponSlot slot)
        {
            List<WeaponKit> inventory = terminator.GetAllWeapons(slot, WorldModel.Instance.Chapter);
            List<WeaponKit> available = terminator.GetAvailableWeapons(slot, WorldModel.Instance.Chapter);
			
			this.SetInventoryItems(inventory.Cast<ItemBaseData>().ToList(), new List<UnitLoadoutSlot>{ leftHandSlot, rightHandSlot, shoulderSlot });
            this.SetInventoryItemLocks(terminator, available.Cast<ItemBaseData>().ToList());
        }

        #endregion

        private void SetInventoryCategory(UnitLoadoutSlot.Category cat)
        {
            selectedCategory = cat;
            this.clearInventorySlots();

            foreach(UnitLoadoutSlot slot in this.inventorySlots)
            {
                slot.SetCategory(cat);
            }

            if(selectedCategory == UnitLoadoutSlot.Category.Weapons)
            {
                // itemIndex is cast directly to WeaponSlot, as SelectItem also does, so both use
                // the same numbering.
                SetWeaponItemSlots((GeneratedUnit.WeaponSlot)itemIndex);

                if (OnWeaponClicked != null)
                {
                    OnWeaponClicked();
                }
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
            if(category == UnitLoadoutSlot.Category.Weapons)
            {
                // Writes only for the Weapons category, then tells GameScreen the unit's info
                // changed; an empty id is passed to vacate a position.
                terminator.SetSelectedWeapon((GeneratedUnit.WeaponSlot)itemIndex, itemId);
                GameScreen.Instance.CallTerminatorInfoChanged();
            }
        }

        private void SetNew(UnitLoadoutSlot slot, string item)
        {
            slot.SetNew(this.IsItemNew(item), item);
        }

        public void SetTerminator(GeneratedUnit unit)
        {
            terminator = unit;
            ClearNewItems();

            if (terminator.HasLevelUp)
            {
                // New marks are rebuilt before UpdateLoadout so the redraw shows them.
                this.UpdateNewItems(true);
            }

            UpdateLoadout();
        }

        public void ClearState()
        {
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
            // int.Parse throws. For example, "Slot2" gives itemIndex 1, the left hand.
            this.itemIndex = (int.Parse(slot.name.Replace("Slot", string.Empty)) - 1);
            this.SetInventoryCategory(slot.ItemCategory);
            this.UpdateLoadout();
            // Set after UpdateLoadout, which clears all three highlights.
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

            // Listed in index order (0 right, 1 left, 2 shoulder), so each loop index addresses
            // the same position SelectItem writes. Example: with right holding A, left pressed and
            // A picked, index 0 is vacated and then index 1 gets A.
            List<UnitLoadoutSlot> slots = new List<UnitLoadoutSlot>{ rightHandSlot, leftHandSlot, shoulderSlot };

            for (int index = 0; index < slots.Count; ++index)
            {
                var slot = slots[index];
                
                if (slot.ItemID == inventorySlot.ItemID)
                {
                    SelectItem(selectedCategory, string.Empty, index);
                }
            }

            // Must run before the category reset below, which would make SelectItem ignore the
            // call.
            SelectItem(selectedCategory, inventorySlot.ItemID, itemIndex);

            AudioHandler.Instance.PlayAudio(GUIAudio.Instance.TerminatorConfigurationSfx);

            tooltip.HideTooltip();

            this.SetInventoryCategory(UnitLoadoutSlot.Category.None);
            this.UpdateLoadout();
        }

        void OnSlotEnter(MonoBehaviour sender)
        {
            UnitLoadoutSlot slot = sender.GetComponent<UnitLoadoutSlot>();

            // Empty inventory slots get no tooltip, but empty weapon slots still show the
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

            if(slot.Locked)
            {
                desc = Localizer.GetText("MENU_TEXT_LOADOUT_TOOLTIP_UNLOCKEDATLEVEL");
                desc = string.Format(desc, slot.UnlockLevel);
            }
            else
            {
                // Matching weapon buff texts go one per line above the description, followed by a
                // blank line; with no buffs, only a leading newline is added.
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
            // Starts from position keys already in newItems; at the SetTerminator call the list
            // was just cleared, so all three start false.
            bool rightWeaponUnlocked = this.newItems.Contains(RightHandWeaponSlotName);
            bool leftWeaponUnlocked = this.newItems.Contains(LeftHandWeaponSlotName);
            bool shoulderWeaponUnlocked = this.newItems.Contains(ShoulderWeaponSlotName);

            int coreLevel = terminator.Level - 1;
            // Level data is looked up by the unit's SHID at Level - 1, so level 3 reads entry 2.
            UnitLevel unit_level = UnitLevelsLoader.Instance.Units[terminator.PlayerUnit.SHID].GetUnitLevel(coreLevel);

            List<string> available_weapons = unit_level.GetAvailableWeapons(WorldModel.Instance.Chapter);

            // Each available weapon id is added, and the first weapon usable in a position adds
            // that position's key. Because of the else-if chain, one weapon marks at most one
            // position, checked in right, left, shoulder order.
            foreach (string item in available_weapons)
            {
                newItems.Add(item);

                if (!rightWeaponUnlocked && WeaponKitHelper.IsRightHandWeapon(item))
                {
                    rightWeaponUnlocked = true;
                    newItems.Add(RightHandWeaponSlotName);
                }
                else if (!leftWeaponUnlocked && WeaponKitHelper.IsLeftHandWeapon(item))
                {
                    leftWeaponUnlocked = true;
                    newItems.Add(LeftHandWeaponSlotName);
                }
                else if (!shoulderWeaponUnlocked && WeaponKitHelper.IsShoulderWeapon(item))
                {
                    shoulderWeaponUnlocked = true;
                    newItems.Add(ShoulderWeaponSlotName);
                }

                if (sendNotification)
                {
                    // The notification shows the kit's localized name under the weapon-unlock
                    // title.
                    WeaponKit foundItem = WeaponKitsLoader.Instance.GetWeaponKit(item);
                    SendNotification ("MENU_TEXT_LOADOUT_UNLOCK_WEAPON", foundItem.LocalizedName);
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
