using System.Collections.Generic;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;
using UnityEngine;

/// <summary>
/// Status icons of a unit (overwatch, stunned by tendrils, standing in flames or acid): the
/// squad buttons show them through GetStatusIcons, and the unit's own status display through
/// UpdateInfo.
/// </summary>
public class UnitStatusInfo : MonoBehaviour
{
    [SerializeField]
    private UISprite[] iconSprites = new UISprite[0];

    /// <summary>
    /// Icon sprite name and tint of each status the unit is in.
    /// </summary>
    public static Dictionary<string, Color> GetStatusIcons(SHUnit unit)
    {
        Dictionary<string, Color> icons = new Dictionary<string, Color>();
        if (unit.OverwatchMode)
        {
            AddStatus(icons, "OverwatchStatus");
        }
        if (unit.Tendrilled)
        {
            AddStatus(icons, "StunnedStatus");
        }
        SHTileModel tile = unit.SafeTile;
        if (tile != null && tile.Flamed)
        {
            if (tile.FlameType == FlameType.Normal || tile.FlameType == FlameType.NormalSalamaders)
            {
                AddStatus(icons, "FlamesStatus");
            }
            else if (tile.FlameType == FlameType.AcidMaw)
            {
                AddStatus(icons, "AcidStatus");
            }
        }
        return icons;
    }

    private static void AddStatus(Dictionary<string, Color> icons, string statusSkill)
    {
        SkillData skill = SkillDataLoader.Instance.GetSkill(statusSkill);
        if (skill != null && !icons.ContainsKey(skill.DefaultIcon))
        {
            icons.Add(skill.DefaultIcon, Color.white);
        }
    }

    /// <summary>
    /// Shows the unit's status icons, one per sprite slot; unused slots are hidden.
    /// </summary>
    public void UpdateInfo(SHUnit unit)
    {
        int i = 0;
        foreach (KeyValuePair<string, Color> icon in GetStatusIcons(unit))
        {
            if (i >= iconSprites.Length)
            {
                break;
            }
            iconSprites[i].spriteName = icon.Key;
            iconSprites[i].color = icon.Value;
            iconSprites[i].enabled = true;
            i++;
        }
        for (; i < iconSprites.Length; i++)
        {
            iconSprites[i].enabled = false;
        }
    }
}
