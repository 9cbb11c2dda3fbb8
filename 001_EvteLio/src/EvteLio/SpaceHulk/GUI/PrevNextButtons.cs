using UnityEngine;

namespace EvteLio.SpaceHulk.GUI
{
    /// <summary>
    /// The previous and next unit buttons on both sides of a name label; SetWidth moves them to
    /// the edges of a label of that width.
    /// </summary>
    public class PrevNextButtons : MonoBehaviour
    {
        [SerializeField]
        private Transform previousButton;

        [SerializeField]
        private Transform nextButton;

        public bool Visible
        {
            get { return gameObject.activeSelf; }
            set { NGUITools.SetActive(gameObject, value); }
        }

        public void SetWidth(float width)
        {
            Vector3 position = previousButton.localPosition;
            position.x = -width / 2f;
            previousButton.localPosition = position;

            position = nextButton.localPosition;
            position.x = width / 2f;
            nextButton.localPosition = position;
        }
    }
}
