using UnityEngine;

namespace EvteLio.SpaceHulk.GUI
{
    /// <summary>
    /// Value slider of the in-game options. Result is the value between 0 and 1; setting it from
    /// code moves the slider without a notification, while a move by the player (the NGUI slider's
    /// OnSliderChange) calls onChange with the new Result.
    /// </summary>
    public class Slider : MonoBehaviour
    {
        [SerializeField]
        private UISlider slider;

        [SerializeField]
        private ForwardEvent onChange = new ForwardEvent();

        private float result;
        private bool settingFromCode;

        public float Result
        {
            get { return result; }
            set
            {
                result = Mathf.Clamp01(value);
                settingFromCode = true;
                slider.value = result;
                settingFromCode = false;
            }
        }

        public void OnSliderChange(float value)
        {
            if (settingFromCode)
            {
                return;
            }
            result = value;
            onChange.Execute((object)result);
        }
    }
}
