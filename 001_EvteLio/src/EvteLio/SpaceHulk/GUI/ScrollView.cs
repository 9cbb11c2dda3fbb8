using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace EvteLio.SpaceHulk.GUI
{
    /// <summary>
    /// Text log shown in one label, MaxLinesShown lines at a time. LineIndex counts the lines
    /// scrolled back from the newest one, so 0 shows the latest lines; the mouse wheel scrolls.
    /// Redraw writes the visible lines into the label.
    /// </summary>
    public class ScrollView : MonoBehaviour
    {
        [SerializeField]
        private UILabel label;

        [SerializeField]
        private int maxLinesShown = 10;

        private List<string> lines = new List<string>();
        private int lineIndex;

        public int MaxLinesShown
        {
            get { return maxLinesShown; }
            set { maxLinesShown = value; }
        }

        public int LineIndex
        {
            get { return lineIndex; }
            set { lineIndex = Mathf.Clamp(value, 0, Mathf.Max(0, lines.Count - maxLinesShown)); }
        }

        /// <summary>
        /// The view keeps this list, so lines added to it later show on the next Redraw.
        /// </summary>
        public void SetLines(List<string> newLines)
        {
            lines = newLines ?? new List<string>();
            LineIndex = lineIndex;
        }

        public void Redraw()
        {
            int last = lines.Count - 1 - LineIndex;
            int first = Mathf.Max(0, last - maxLinesShown + 1);
            StringBuilder text = new StringBuilder();
            for (int i = first; i <= last; i++)
            {
                if (text.Length > 0)
                {
                    text.Append('\n');
                }
                text.Append(lines[i]);
            }
            label.text = text.ToString();
        }

        private void OnScroll(float delta)
        {
            LineIndex = lineIndex + (delta > 0f ? 1 : -1);
            Redraw();
        }
    }
}
