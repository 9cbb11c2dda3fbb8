using UnityEngine;

namespace EvteLio.SpaceHulk.GUI
{
    /// <summary>
    /// One line of the objectives list: the objective text and a check mark when it is done.
    /// </summary>
    public class ObjectiveHudItem : MonoBehaviour
    {
        [SerializeField]
        private UILabel label;

        [SerializeField]
        private UISprite checkmark;

        public ObjectiveData Data { get; private set; }

        public void SetData(ObjectiveData data)
        {
            Data = data;
            label.text = data.Number + ". " + data.Text;
            if (checkmark != null)
            {
                checkmark.enabled = data.Completed;
            }
        }
    }
}
