using UnityEngine;

namespace EvteLio.SpaceHulk.GUI
{
    /// <summary>
    /// Button of one unit in the genestealer player's unit list: the unit icon, its action
    /// points, and markers for a free turn and for a pending asynchronous event.
    /// </summary>
    public class UnitButton : Button
    {
        [SerializeField]
        private UILabel actionPointsLabel;

        public UISprite extraTurn;

        public UISprite asyncIndicator;

        /// <summary>
        /// Sprite for the unit when it is hidden from the other player of a hotseat game; empty in
        /// other game types.
        /// </summary>
        public string HideSpriteName = string.Empty;

        public void SetActionPoints(int actionPoints)
        {
            actionPointsLabel.text = actionPoints.ToString();
        }
    }
}
