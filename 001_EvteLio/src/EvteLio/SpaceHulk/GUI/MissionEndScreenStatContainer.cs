using UnityEngine;

namespace EvteLio.SpaceHulk.GUI
{
    /// <summary>
    /// One row of the mission end statistics with up to three columns of text.
    /// </summary>
    public class MissionEndScreenStatContainer : MonoBehaviour
    {
        public UILabel label1;
        public UILabel label2;
        public UILabel label3;

        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public void Clear()
        {
            label1.text = string.Empty;
            label2.text = string.Empty;
            label3.text = string.Empty;
        }
    }
}
