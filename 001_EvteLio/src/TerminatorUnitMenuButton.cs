/*
 * Displays one terminator as a menu button, showing its name, class icon and color, rank, portrait
 * and level-up marker. It can also show optional dead, not-deployed and status-icon overlays.
 * SetTerminator fills in the visuals, and the GameScreen info and appearance events call it again
 * so the button follows edits. ToggleSwapButton applies the class-based CanSwap rules against the
 * selected unit to decide whether the button stays usable and shows its swap control. Hover and
 * leave are forwarded through OnHoverEvent and OnLeaveEvent, passing the button itself.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using EvteLio.Helpers;
using EvteLio.SpaceHulk.GUI;
using GarroTix.NetworkedCombatSystem.Model;
using Game.Model;

public class TerminatorUnitMenuButton : MonoBehaviour
{
    public delegate void UnitButtonEvent(TerminatorUnitMenuButton button);

    [SerializeField]
    TerminatorUnitSwapButton swapButton;
    [SerializeField]
    UISprite classSprite;
    [SerializeField]
    UISprite classLevelUpSprite;
    [SerializeField]
    UISprite rankSprite;
    [SerializeField]
    UISprite portraitSprite;
    [SerializeField]
    UISprite deadSprite;
    [SerializeField]
    UILabel nameLabel;
    [SerializeField]
    Transform statusIconParent;
    [SerializeField]
    GameObject statusIconPrefab;
    public GameObject inspectorButton;
    public GeneratedUnit GenUnit { get; private set; }
    public SHUnit ShUnit { get; private set; }
    /// <summary>
    /// Looks the component up on every access.
    /// </summary>
    public MenuButton Menubutton { get { return GetComponent<MenuButton>(); } }

    /// <summary>
    /// Returns the portrait sprite's transform, not the statusIconParent field that AddStatusIcon
    /// and ClearStatusIcons use.
    /// </summary>
    public Transform StatusIconParent { get { return portraitSprite.transform; } }
    public ApBarHandler apHandler;
    public ApBarHandler psiHandler;    

    [SerializeField]
    bool alternativeSprite;

    public UnitButtonEvent OnHoverEvent;
    public UnitButtonEvent OnLeaveEvent;

    List<UISprite> statusIcons = new List<UISprite>();

    void Awake()
    {
        // Points the swap button's release handler at the same target as this button's handler, so
        // a swap press reaches the same receiver.
        swapButton.GetComponent<MenuButton>().onReleasedEventHandler.Target = GetComponent<MenuButton>().onReleasedEventHandler.Target;
        HideSwapButton();        

        // The subscriptions are skipped when no GameScreen exists; such a button does not refresh
        // on its own.
        if (GameScreen.Instance != null)
        {
            GameScreen.Instance.OnTerminatorInfoChanged += UpdateStats;
            GameScreen.Instance.OnTerminatorAppearanceChanged += UpdateTerminator;
        }

        if(inspectorButton)
        {
            inspectorButton.SetActive(false);
        }

        Menubutton.OnlyAllowLeftClick = true;
        Menubutton.EnableSelectedOnHover = true;
    }
    
    public void SetTerminator(SHUnit unit)
    {
        ShUnit = unit;
        SetTerminator(unit.GeneratedUnit);
    }

    /// <summary>
    /// Every visual part is optional and null-checked, so button variants that lack some sprites
    /// still work. The level-up marker is changed only when the class sprite is also present.
    /// </summary>
    public void SetTerminator(GeneratedUnit terminator)
    {
        GenUnit = terminator;
        if (nameLabel != null)
        {
            nameLabel.text = terminator.Name;
        }
        if (classSprite != null)
        {
            classSprite.spriteName = PlayerUnit.GetTerminatorClassSprite(terminator.PlayerUnit.ClassID, alternativeSprite);
            GameConstants.SetClassColor(GenUnit.PlayerUnit.ClassID, classSprite);
        }

        if (rankSprite != null)
        {
            rankSprite.spriteName = PlayerUnit.GetTerminatorRankSprite(terminator.Level);
        }

        if (portraitSprite != null)
        {
            portraitSprite.spriteName = PlayerUnit.GetTerminatorPortraitSprite(terminator.PlayerUnit.ClassID, terminator.head);
        }

        if (this.classLevelUpSprite != null && this.classSprite != null && terminator.HasLevelUp == true)
        {
            this.classLevelUpSprite.enabled = true;
        }
        else if (this.classLevelUpSprite != null && this.classSprite != null && terminator.HasLevelUp == false)
        {
            this.classLevelUpSprite.enabled = false;
        }
    }

    /// <summary>
    /// Appearance events carry a unit, and only the button showing that unit redraws.
    /// </summary>
    void UpdateTerminator(GeneratedUnit unit)
    {
        if (GenUnit == unit)
        {
            UpdateStats();
        }
    }

    public void UpdateStats()
    {
        SetTerminator(GenUnit);
    }

    /// <summary>
    /// The swap groups are: Sergeant, Librarian and Apothecary among themselves; HeavyMarine only
    /// with HeavyMarine; and MeleeMarine and RangedMarine with each other. A unit is never
    /// swappable with itself, and a unit1 of any other class passes every check. For example,
    /// Apothecary with Librarian returns true, while Apothecary with HeavyMarine returns false.
    /// </summary>
    bool CanSwap(GeneratedUnit unit1, GeneratedUnit unit2)
    {
        if (unit1 == unit2)
        {
            return false;
        }

        if (unit1.PlayerUnit.ClassID == UnitClassID.Sergeant || unit1.PlayerUnit.ClassID == UnitClassID.Librarian || unit1.PlayerUnit.ClassID == UnitClassID.Apothecary)
        {
            if (unit2.PlayerUnit.ClassID != UnitClassID.Sergeant && unit2.PlayerUnit.ClassID != UnitClassID.Librarian && unit2.PlayerUnit.ClassID != UnitClassID.Apothecary)
            {
                return false;
            }
        }

        if (unit1.PlayerUnit.ClassID == UnitClassID.HeavyMarine && unit2.PlayerUnit.ClassID != UnitClassID.HeavyMarine)
        {
            return false;
        }

        if (unit1.PlayerUnit.ClassID == UnitClassID.MeleeMarine || unit1.PlayerUnit.ClassID == UnitClassID.RangedMarine)
        {
            if (unit2.PlayerUnit.ClassID != UnitClassID.MeleeMarine && unit2.PlayerUnit.ClassID != UnitClassID.RangedMarine)
            {
                return false;
            }
        }

        return true;
    }

    public void ShowSwapButton()
    {
        swapButton.gameObject.SetActive(true);
    }

    public void HideSwapButton()
    {
        swapButton.gameObject.SetActive(false);
    }

    public void ToggleSwapButton(GeneratedUnit unit)
    {
        // When either side has no unit, the button stays usable and shows no swap control.
        if(GenUnit == null || unit == null)
        {
            SetButtonActive(true);
            HideSwapButton();
            return;
        }

        // The selected unit's own button also shows the swap control, even though CanSwap returns
        // false for it.
        if (CanSwap(GenUnit, unit) || GenUnit == unit)
        {
            SetButtonActive(true);
            ShowSwapButton();
        }
        else
        {
            SetButtonActive(false);
            HideSwapButton();
        }
    }

    void SetButtonActive(bool isActive)
    {
        // State and colors change only on buttons without a portrait sprite; buttons with a
        // portrait keep their look.
        if (portraitSprite == null)
        {
            if (isActive == true)
            {
                GetComponent<MenuButton>().State = MenuButton.ButtonState.Active;
                nameLabel.color = Color.white;
                if(GenUnit != null)
                {
                    GameConstants.SetClassColor(GenUnit.PlayerUnit.ClassID, classSprite);
                }
            }
            else
            {
                GetComponent<MenuButton>().State = MenuButton.ButtonState.Inactive;
                nameLabel.color = Color.gray;
                classSprite.color = Color.gray;
            }
        }
    }

    /// <summary>
    /// Dims the class icon to 0.3 alpha while the dead marker is shown.
    /// </summary>
    public void ShowDeadSprite()
    {
        deadSprite.gameObject.SetActive(true);
        classSprite.alpha = 0.3f;

    }

    public void HideDeadSprite()
    {
        deadSprite.gameObject.SetActive(false);
        classSprite.alpha = 1.0f;
    }

    public void ShowNotDeployedSprite()
    {
        portraitSprite.alpha = 0.3f;
        classSprite.alpha = 1.0f;
    }

    public void HideNotDeployedSprite()
    {
        portraitSprite.alpha = 1.0f;
        classSprite.alpha = 1.0f;
    }

    public void AddStatusIcon(string icon, Color color)
    {
        // Each new icon sits at the local origin under statusIconParent, at depth 70, until
        // RearrangeStatusIcons spreads the icons out.
        GameObject newIconObject = Instantiate(statusIconPrefab) as GameObject;
        UISprite newSprite = newIconObject.GetComponent<UISprite>();

        newSprite.spriteName = icon;
        newSprite.color = color;
        newSprite.depth = 70;

        newIconObject.transform.parent = statusIconParent;
        newIconObject.transform.localScale = Vector3.one;
        newIconObject.transform.localPosition = Vector3.zero;
        statusIcons.Add(newSprite);
    }

    /// <summary>
    /// Each icon is shifted 32 units up and 32 units further right than the previous one, so the
    /// third icon moves by (64, 32). The shift is added to the current position, so this expects
    /// the origin placement that AddStatusIcon leaves.
    /// </summary>
    public void RearrangeStatusIcons()
    {
        int horizontalOffset = 0;
        int spriteWidth = 32;

        foreach (UISprite sprite in statusIcons)
        {
            sprite.transform.localPosition += Vector3.right * horizontalOffset + Vector3.up * 32;
            horizontalOffset += spriteWidth;
        }
    }

    /// <summary>
    /// Both steps keep the list in step with the scene objects.
    /// </summary>
    public void ClearStatusIcons()
    {
        statusIconParent.DestroyAllChildren();
        statusIcons.Clear();
    }

    /// <summary>
    /// Compares only the count and the sprite names; colors are ignored, so the same names in new
    /// colors still count as equal.
    /// </summary>
    public bool HasSameIcons(Dictionary<string, Color> icons)
    {
        if (statusIcons.Count != icons.Count)
        {
            return false;
        }

        foreach (UISprite sprite in statusIcons)
        {
            if (!icons.ContainsKey(sprite.spriteName))
            {
                return false;
            }
        }

        return true;
    }

    void OnHoverUnitButton(MonoBehaviour sender)
    {
        if (OnHoverEvent != null)
        {
            OnHoverEvent(this);
        }
    }

    void OnLeaveUnitButton(MonoBehaviour sender)
    {
        if (OnLeaveEvent != null)
        {
            OnLeaveEvent(this);
        }
    }
}
