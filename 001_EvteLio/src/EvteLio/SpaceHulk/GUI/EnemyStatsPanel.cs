/*
 * Shows a target unit's name and a stats text made of its description, its wounds against max HP
 * and, for object units, its loaded ammo; it hides by zeroing the panel alpha. Awake caches the
 * UIPanel and hides it, so Show and Hide rely on Awake having run.
 */
using EvteLio.SpaceHulk.GUI;
using GarroTix.NetworkedCombatSystem.Model;
using UnityEngine;

namespace EvteLio.SpaceHulk.GUI
{
    public class EnemyStatsPanel : MonoBehaviour
    {
        [SerializeField] private UILabel nameLabel;
        [SerializeField] private UILabel statsLabel;

        private UIPanel panel;

        private void Awake()
        {
            panel = GetComponent<UIPanel>();
            Hide();
        }

        public void Show(SHUnit targetUnit)
        {
            panel.alpha = 1;

            string name = string.Empty;

            string stats = string.Empty;

            name = targetUnit.GetPlayerUnit().LocalizedName;

            stats = stats + targetUnit.GetPlayerUnit().LocalizedDescription + "\n";

            int maxHP = targetUnit.MaxHealth;
            // Armor counts as one extra point of max HP, so MaxHealth 2 with Armor shows as
            // Wounds/3.
            if (targetUnit.Armor)
            {
                maxHP++;
            }
            string hpString = "[b]" + targetUnit.Wounds + "/" + maxHP + "[/b]";
            stats = stats + string.Format(Localizer.GetText("GAME_HUD_ATTACKINFO_HP"), hpString) + "\n";

            if (targetUnit.ObjectUnit)
            {
                var weapon = targetUnit.GetWeapon(0);
                // Ammo is listed only when the first weapon exists and its Ammo value is above
                // zero, and it is shown as LoadedAmmo/Ammo.
                if (weapon != null && weapon.Ammo > 0)
                {
                    string ammoString = "[b]" + weapon.LoadedAmmo + "/" + weapon.Ammo + "[/b]";
                    stats = stats + string.Format(Localizer.GetText("GAME_HUD_ATTACKINFO_AMMO"), ammoString) + "\n";
                }
            }

            nameLabel.text = name;
            statsLabel.text = stats;
        }

        public void Hide()
        {
            panel.alpha = 0;
        }
    }
}
