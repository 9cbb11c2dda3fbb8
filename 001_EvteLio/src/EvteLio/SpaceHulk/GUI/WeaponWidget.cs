using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;
using UnityEngine;

namespace EvteLio.SpaceHulk.GUI
{
    /// <summary>
    /// Shows the ranged and close combat weapon of the terminator shown in the unit panel. During
    /// the tutorial steps listed in highlightTutorialKeys the widget's frame blinks.
    /// </summary>
    public class WeaponWidget : MonoBehaviour
    {
        [SerializeField]
        private UILabel rangeWeaponLabel;

        [SerializeField]
        private UILabel closeWeaponLabel;

        [SerializeField]
        private BlinkSprite frameBlink;

        [SerializeField]
        private string[] highlightTutorialKeys = new string[0];

        public void SetTerminator(SHUnit unit)
        {
            SHWeapon rangeWeapon = unit.GetRangeWeapon();
            SHWeapon closeWeapon = unit.GetCloseWeapon();
            rangeWeaponLabel.text = rangeWeapon != null ? rangeWeapon.Name : string.Empty;
            closeWeaponLabel.text = closeWeapon != null ? closeWeapon.Name : string.Empty;
        }

        public void UpdateTutorial(string tutorialState)
        {
            if (frameBlink != null)
            {
                frameBlink.enabled = System.Array.IndexOf(highlightTutorialKeys, tutorialState) >= 0;
            }
        }
    }
}
