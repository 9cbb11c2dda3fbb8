/*
 * Shows a hint label on a sized background, placed above a Button's hint container. Setting Text
 * formats the string and resizes the background to fit. Enabling or disabling the component shows
 * or hides the sprites and tells IngameGUIManager to enable or disable help text.
 */
using UnityEngine;

namespace EvteLio.SpaceHulk.GUI
{
    public class Hotkey : MonoBehaviour
    {
        public string Text
        {
            get { return this.label.text; }

            set
            {
                string text;
                string desc = string.Empty;

                // A split happens only when a newline appears after the first character, and the
                // newline stays with the uppercased part. For example, "Move\nWalk" becomes
                // "MOVE\n" followed by "    [aaccaa]- Walk", where [aaccaa] is an NGUI colour tag.
                // A string starting with a newline is simply uppercased.
                var i = value.IndexOf('\n');
                if(i > 0)
                {
                    i ++;
                    text = value.Substring(0, i).ToUpper();
                    desc = "    [aaccaa]- " + value.Substring(i);
                }
                else
                {
                    text = value.ToUpper();
                }

                this.label.text = text + desc;

                // The background scale is set to the label's scaled width and height plus 5 units
                // on each axis, so it grows with the text.
                var s = this.back.transform.localScale;
                s.x = label.transform.localScale.x * this.label.width + 5;
                s.y = label.transform.localScale.y * this.label.height + 5;
                this.back.transform.localScale = s;
            }
        }

        public Button Button { get; set; }

        [SerializeField]
        UILabel label = null;

        [SerializeField]
        UISlicedSprite back = null;

        [SerializeField]
        UISprite line = null;

        /// <summary>
        /// Does nothing without a Button. Otherwise the point offset by (-15, 77) from the
        /// container's localPosition goes through the container's transform into world space and
        /// then into this object's parent space. It is then flattened to z=0 and rounded to whole
        /// units. Scale changes only on retina or low-res screens.
        /// </summary>
        public void SetPosition()
        {
            if (this.Button != null)
            {
                float height = 77.0f;

                var pos = Button.HintContainer.transform.TransformPoint(Button.HintContainer.transform.localPosition + new Vector3(-15, height, 0));

                pos = transform.parent.InverseTransformPoint(pos);
                pos.z = 0;
                pos.x = Mathf.Round(pos.x);
                pos.y = Mathf.Round(pos.y);

                transform.localPosition = pos;

                if (ScaleUI.IsRetina())
                {
                    transform.localScale = new Vector3(1.8f, 1.8f, 1.8f);
                }
                else if (ScaleUI.IsLowRes())
                {
                    transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
                }
            }
        }

        void OnEnable()
        {
            back.enabled = true;
            label.enabled = true;
            if (this.line != null) this.line.enabled = true;

            if (IngameGUIManager.Instance != null)
            {
                IngameGUIManager.Instance.EnableHelpText ();
            }
        }

        void OnDisable()
        {
            // Errors while disabling are logged rather than thrown.
            try
            {
                label.enabled = false;
                back.enabled = false;
                if (this.line != null) this.line.enabled = false;

                if (IngameGUIManager.Instance != null)
                {
                    IngameGUIManager.Instance.DisableHelpText ();
                }

            }
            catch (System.Exception ex)
            {
                Debug.LogError("Exception in HotKey:OnDisable => " + ex.Message + " " + ex.StackTrace);
            }
        }
    }
}
