/*
 * Drives the psi-ability loadout panel. The terminator's equipped psi slots are shown, and
 * clicking one opens an inventory of all psi items for the current chapter; items the unit cannot
 * use yet are shown locked. Picking an inventory item writes it to the clicked slot's index, first
 * clearing any other slot that held it, then closes the inventory and refreshes. A newItems list
 * of item IDs and slot keys, filled on level-up, marks slots as new until hovered. SetTerminator
 * must run before anything is shown, because UpdateLoadout does nothing while no unit is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;
using UnityEngine;

namespace EvteLio.SpaceHulk.GUI
{
    public class UnitPSIScreen : MonoBehaviour
    {
        /// <summary>
        /// Prefix joined with a 1-based slot number to form slot keys in newItems, e.g. PsiSlotName
        /// + 2.
        /// </summary>
        private const string PsiSlotName = "PsiSlot";

        [SerializeField]
        private GameObject contents;
        [SerializeField]
        private GameObject psiSlotsContainer;
        [SerializeField]
        private GameObject inventorySlotsContainer;
        [SerializeField]
        private List<UnitLoadoutSlot> psiSlots;
        [SerializeField]
        private List<UnitLoadoutSlot> inventorySlots;
        [SerializeField]
        private UILabel slotNameLabel;
        [SerializeField]
        private UILabel slotDescriptionLabel;
        [SerializeField]
        private StatsTooltip tooltip;

        private GeneratedUnit terminator;
        /// <summary>
        /// Category whose items the inventory panel lists; None hides the panel.
        /// </summary>
        private UnitLoadoutSlot.Category selectedCategory;

        /// <summary>
        /// Zero-based index of the equipped slot last clicked, set by OnSlotButtonPressed and used
        /// when an inventory item is picked.
        /// </summary>
        private int itemIndex;
        /// <summary>
        /// Holds both item IDs and slot keys; membership decides the New marker.
        /// </summary>
        private List<string> newItems = new List<string>();

        public Action OnWeaponClicked;

        /// <summary>
        /// Tags every equipped psi slot as PsiAbs so clicking one opens the psi inventory, and
        /// starts with the inventory closed.
        /// </summary>
        public void Init()
        {
            foreach (UnitLoadoutSlot slot in psiSlots)
            {
                slot.SetCategory(UnitLoadoutSlot.Category.PsiAbs);
            }
            SetInventoryCategory(UnitLoadoutSlot.Category.None);
            UpdateLoadout();
        }

        private void Update()
        {
            // Right mouse button closes the inventory and redraws the loadout.
            if (Input.GetMouseButtonDown(1))
            {
                SetInventoryCategory(UnitLoadoutSlot.Category.None);
                UpdateLoadout();
            }
        }

        private void UpdateLoadout()
        {
            if (terminator == null)
                return;

            if (terminator.PlayerUnit.ClassID == UnitClassID.Librarian || terminator.PlayerUnit.ClassID == UnitClassID.Apothecary) //    Check if terminator can do psi abilities
            {
                psiSlotsContainer.SetActive(true);
                InitSlots(psiSlots, GeneratedUnit.ItemType.Psi, PsiSlotName, "MENU_TEXT_LOADOUT_SLOT_PSI");
            }
            else
            {
                psiSlotsContainer.SetActive(false);
                if (selectedCategory == UnitLoadoutSlot.Category.PsiAbs)
                {
                    selectedCategory = UnitLoadoutSlot.Category.None;
                }
            }
            // Rebuilds the inventory panel for the current category after the equipped slots
            // change.
            SetInventoryCategory(selectedCategory);


        }

        /// <summary>
        /// Iterates over the selected items rather than the slots. Slots beyond the selected count
        /// stay as cleared empty placeholders, and selected items beyond the slot count are
        /// ignored. Example: unlockedAmount 1, three selected items: slot 0 shows its item, and
        /// slots 1 and 2 become locked or hidden depending on the unlock level for slots 2 and 3.
        /// </summary>
        private void InitSlots(List<UnitLoadoutSlot> itemSlots, GeneratedUnit.ItemType itemType, string itemSlotName, string itemSlotTitleId)
        {
            clearSlots(itemSlots, false);

            int unlockedAmount = terminator.GetItemSlotsAmount(itemType);
            string[] selectedItems = terminator.SelectedItems(itemType);

            for (int i = 0; i < selectedItems.Length; i++)
            {
                if (itemSlots.Count < i + 1)
                    break;

                UnitLoadoutSlot slot = itemSlots[i];

                int slotIndex = i + 1;
                if (i >= unlockedAmount) // Item slot is locked
                {
                    int levelWhenUnlock = terminator.GetUnlockLevelItemSlot(itemType, slotIndex);
                    // A level of -1 hides the slot entirely instead of locking it.
                    if (levelWhenUnlock == -1) // No unlock level found, meaning there is no item in this slot
                    {
                        slot.gameObject.SetActive(false);
                    }
                    else
                    {
                        slot.gameObject.SetActive(true);
                        slot.SetLocked(true, levelWhenUnlock);
                        slot.SetText(itemSlotTitleId, slot.DescriptionID);
                    }
                }
                else
                {
                    string item = selectedItems[i];
                    // A null item data shows the empty placeholder rather than hiding the slot.
                    SetSlotData(slot, terminator.GetItemData(itemType, item), false);
                    // Must follow SetSlotData, because SetSlotActive resets the New flag.
                    SetNew(slot, itemSlotName + slotIndex);
                }
            }
        }

        /// <summary>
        /// Returns each slot to the visible empty placeholder, unequipped and unlocked, unless hide
        /// is set.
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
            clearSlots(inventorySlots, false);
        }

        /// <summary>
        /// Also clears Empty and New, so callers must set those again afterwards when needed.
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
            SetSlotActive(slot, "Empty", "ButtonBorder", "MENU_TEXT_LOADOUT_SLOT_EMPTY", "MENU_TEXT_LOADOUT_SLOT_EMPTY_DESC");
            // Empty is set after SetSlotActive because that call clears it.
            slot.SetEmpty(true);
        }

        private void SetSlotData(UnitLoadoutSlot slot, ItemBaseData data, bool hideIfNoData)
        {
            if (data != null)
            {
                string icon = data.GetIcon(WorldModel.Instance.Chapter);
                SetSlotActive(slot, data.Id, icon, data.NameKey, data.Description);
            }
            else if (hideIfNoData)
            {
                slot.gameObject.SetActive(false);
            }
            else
            {
                SetSlotEmpty(slot);
            }
        }

        /// <summary>
        /// Inventory slot i shows allItems[i]. With 5 slots and 3 items, slots 3 and 4 get no data
        /// and are hidden; they remain flagged Empty from the clear. A filled slot is marked
        /// equipped when any base slot holds the same item ID.
        /// </summary>
        private void SetInventoryItems(List<ItemBaseData> allItems, List<UnitLoadoutSlot> baseSlots)
        {
            clearInventorySlots();
            for (int i = 0; i < inventorySlots.Count; i++)
            {
                UnitLoadoutSlot inventorySlot = inventorySlots[i];
                ItemBaseData data = null;
                if (allItems.Count - 1 >= i)
                {
                    data = allItems[i];
                }
                SetSlotData(inventorySlot, data, true);
                // Check if this slot is already equipped
                if (baseSlots != null && !inventorySlot.Empty && baseSlots.Find(s => s.ItemID == inventorySlot.ItemID) != null)
                {
                    inventorySlot.SetEquipped(true);
                }
                if (data != null && IsItemNew(data.Id))
                {
                    inventorySlot.SetNew(true, data.Id);
                }
            }
        }

        /// <summary>
        /// Locks every filled inventory slot whose item is not in the available list, giving it the
        /// unit's unlock level for that item. Hidden and empty slots are skipped through their
        /// Empty flag.
        /// </summary>
        private void SetInventoryItemLocks(GeneratedUnit unit, List<ItemBaseData> availableItems)
        {
            foreach (UnitLoadoutSlot slot in inventorySlots)
            {
                if (slot.Empty)
                    continue;
                if (availableItems.Find(delegate (ItemBaseData item)
                {
                    return item.Id == slot.ItemID; // Is this item available?
                }) == null)
                {
                    slot.SetLocked(true, unit.GetUnlockLevelItem(slot.ItemID));
                }
            }
        }

        private void SetItemSlots(GeneratedUnit.ItemType itemType, List<UnitLoadoutSlot> slots)
        {
            // all decides which items are listed; available decides which of them stay unlocked.
            List<ItemBaseData> all = terminator.GetAllItems(itemType, WorldModel.Instance.Chapter);
            List<ItemBaseData> available = terminator.GetAvailableItems(itemType, WorldModel.Instance.Chapter);
            SetInventoryItems(all.Cast<ItemBaseData>().ToList(), slots);
            SetInventoryItemLocks(terminator, available.Cast<ItemBaseData>().ToList());
        }

        private void SetPsiItemSlots()
        {
            SetItemSlots(GeneratedUnit.ItemType.Psi, psiSlots);
        }

        /// <summary>
        /// Clears and re-tags all inventory slots. Only PsiAbs fills them; other non-None
        /// categories show the panel with empty slots.
        /// </summary>
        private void SetInventoryCategory(UnitLoadoutSlot.Category cat)
        {
            selectedCategory = cat;
            clearInventorySlots();
            foreach (UnitLoadoutSlot slot in inventorySlots)
            {
                slot.SetCategory(cat);
            }

            if (selectedCategory == UnitLoadoutSlot.Category.PsiAbs)
                SetPsiItemSlots();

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
            // Only psi selections are written to the unit; other categories are ignored.
            if (category == UnitLoadoutSlot.Category.PsiAbs)
            {
                terminator.SetSelectedPsiAbility(itemIndex, itemId);
            }
        }

        private void SetNew(UnitLoadoutSlot slot, string item)
        {
            slot.SetNew(IsItemNew(item), item);
        }

        public void SetTerminator(GeneratedUnit unit)
        {
            terminator = unit;
            // New markers are rebuilt per unit and filled only after a level-up, which also queues
            // unlock notifications.
            ClearNewItems();

            if (terminator.HasLevelUp)
                UpdateNewItems(true);
            UpdateLoadout();
        }

        public void ClearState()
        {
            // Only resets the field; the change takes effect on the next SetInventoryCategory or
            // UpdateLoadout.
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

        private void OnSlotButtonPressed(MonoBehaviour sender)
        {
            UnitLoadoutSlot slot = sender.GetComponent<UnitLoadoutSlot>();
            if (slot.Locked)
                return;

            // The slot's GameObject name without "Slot" must parse as an integer. For example,
            // "Slot2" gives 2, so itemIndex is 1.
            itemIndex = int.Parse(slot.name.Replace("Slot", string.Empty)) - 1;
            SetInventoryCategory(slot.ItemCategory);
            UpdateLoadout();
            // Comes after UpdateLoadout because that rebuild clears every equipped mark.
            slot.SetEquipped(true);
        }

        private void OnInventorySlotButtonPressed(MonoBehaviour sender)
        {
            UnitLoadoutSlot slot = sender.GetComponent<UnitLoadoutSlot>();
            if (slot.Locked || slot.Empty)
                return;

            // Only the psi category has equipped slots to check; otherwise the loop sees an empty
            // list.
            List<UnitLoadoutSlot> baseSlots = new List<UnitLoadoutSlot>();
            if (selectedCategory == UnitLoadoutSlot.Category.PsiAbs)
                baseSlots = psiSlots;

            for (int i = 0; i < baseSlots.Count; i++)
            {
                UnitLoadoutSlot s = baseSlots[i];
                if (s.ItemID == slot.ItemID)
                {
                    // Clears any slot already holding this item so it is never equipped twice. For
                    // example, with the item in slot 0 and slot 1 clicked, index 0 gets an empty
                    // ID and index 1 gets the item.
                    SelectItem(selectedCategory, string.Empty, i);
                }
            }

            SelectItem(selectedCategory, slot.ItemID, itemIndex);

            AudioHandler.Instance.PlayAudio(GUIAudio.Instance.TerminatorConfigurationSfx);
            tooltip.HideTooltip();

            SetInventoryCategory(UnitLoadoutSlot.Category.None);
            UpdateLoadout();
            // Lets the game screen refresh other views after the loadout changes.
            GameScreen.Instance.CallUnitInventoryUpdate(); 
        }

        private void OnSlotEnter(MonoBehaviour sender)
        {
            UnitLoadoutSlot slot = sender.GetComponent<UnitLoadoutSlot>();
            // Empty inventory slots show no tooltip, but empty equipped slots still do.
            if (inventorySlots.Contains(slot) && slot.Empty)
                return;


            // Hovering is what clears a New marker, both from the list and from the slot.
            if (slot.New)
            {
                SetItemOld(slot.NewID);
                slot.SetNew(false, string.Empty);
            }

            string title = Localizer.GetText(slot.TitleID);
            string desc = Localizer.GetText(slot.DescriptionID);

            SkillData skillData = SkillDataLoader.Instance.GetSkill(slot.ItemID);

            // A locked slot replaces the description with the unlock-level text. Unlocked skills
            // instead get their AP or psi cost appended, chosen by skill type.
            if (slot.Locked)
            {
                desc = Localizer.GetText("MENU_TEXT_LOADOUT_TOOLTIP_UNLOCKEDATLEVEL");
                desc = string.Format(desc, slot.UnlockLevel);
            }
            else if (skillData != null)
            {
                if (skillData.Type == SkillDataLoader.ApothecarySkillType)
                {
                    desc = desc + "\n\n" + string.Format(Localizer.GetText("GAME_TEXT_AP_COST"), skillData.APCost);
                }
                else if (skillData.Type == SkillDataLoader.PsiSkillType)
                {
                    desc = desc + "\n\n" + string.Format(Localizer.GetText("GAME_TEXT_PSI_COST"), skillData.PSICost);
                }
            }

            tooltip.ShowTooltip(title, desc, slot, false);
            tooltip.SetNextToScreenSpace(sender.gameObject);
        }

        private void OnSlotLeave(MonoBehaviour sender)
        {
            tooltip.HideTooltip();
        }

        private bool IsItemNew(string item)
        {
            return newItems.Contains(item);
        }

        private void SetItemOld(string item)
        {
            newItems.Remove(item);
        }

        private void UpdateNewItems(bool sendNotification)
        {
            // Reads this unit's level entry at index Level - 1 to find what the latest level
            // unlocked in the current chapter.
            int lastLevel = terminator.Level - 1;
            UnitLevel Level = UnitLevelsLoader.Instance.Units[terminator.PlayerUnit.SHID].GetUnitLevel(lastLevel);

            // PSI abilities
            AddSkillsToNewList(Level.GetAvailablePsiAbilities(WorldModel.Instance.Chapter), terminator.PsiAmount, PsiSlotName, sendNotification, "MENU_TEXT_LOADOUT_UNLOCK_PSISKILL");

            int newSlot = Level.GetPsiSlots(WorldModel.Instance.Chapter);
            // Zero means this level added no psi slot; otherwise the slot key, e.g. PsiSlotName +
            // 3, is marked new.
            if (newSlot != 0)
            {
                newItems.Add(PsiSlotName + newSlot);
            }
        }

        /// <summary>
        /// Adds each item ID and marks slots 1 to slotAmount as new, without duplicating slot keys.
        /// With slotAmount 2, that adds PsiSlotName + 1 and PsiSlotName + 2. Names for
        /// notifications are looked up as skills first and then as weapon kits; a missing item is
        /// logged instead of notified.
        /// </summary>
        private void AddSkillsToNewList(List<string> items, int slotAmount, string baseSlotName, bool sendNotification, string notificationTitle)
        {
            foreach (string item in items)
            {
                newItems.Add(item);
                for (int i = 0; i < slotAmount; i++) // Mark each of those slots as new if not already marked.
                {
                    string slotName = baseSlotName + (i + 1);
                    if (!newItems.Contains(slotName))
                    {
                        newItems.Add(slotName);
                    }
                }

                if (sendNotification)
                {
                    ItemBaseData itemData = null;
                    if (SkillDataLoader.Instance.ContainsSkill(item))
                    {
                        itemData = SkillDataLoader.Instance.GetSkill(item);
                    }
                    else
                    {
                        itemData = WeaponKitsLoader.Instance.GetWeaponKit(item);
                    }

                    if (itemData == null)
                    {
                        Debug.LW("Item not found: " + item);
                    }
                    else
                    {
                        SendNotification(notificationTitle, itemData.LocalizedName);
                    }
                }
            }
        }

        private void SendNotification(string titleId, string itemNameId)
        {
            // Both keys are localized before being queued as a level-up unlock notification.
            LevelUpNotification.Instance.Queue(Localizer.GetText(titleId), Localizer.GetText(itemNameId), LevelUpNotification.NotificationType.LevelUpUnlock);
        }

        private void ClearNewItems()
        {
            newItems.Clear();
        }
    }
}
