using UnityEngine;

namespace EvteLio.SpaceHulk.GUI
{
    /// <summary>
    /// Flashes a label a number of times: after a delay it fades from minAlpha to maxAlpha, holds,
    /// and fades back. The owner calls Update every frame while flashing; it returns true once all
    /// flashes are done, and the next call starts a new flash sequence.
    /// </summary>
    public class FlashText
    {
        private readonly UILabel label;
        private readonly int flashes;
        private readonly float minAlpha;
        private readonly float maxAlpha;
        private readonly float fadeInTime;
        private readonly float delay;
        private readonly float holdTime;
        private readonly float fadeOutTime;

        private float elapsed;

        public FlashText(UILabel label, int flashes, float minAlpha, float maxAlpha, float fadeInTime, float delay, float holdTime, float fadeOutTime)
        {
            this.label = label;
            this.flashes = flashes;
            this.minAlpha = minAlpha;
            this.maxAlpha = maxAlpha;
            this.fadeInTime = fadeInTime;
            this.delay = delay;
            this.holdTime = holdTime;
            this.fadeOutTime = fadeOutTime;
        }

        public bool Update()
        {
            float flashTime = delay + fadeInTime + holdTime + fadeOutTime;
            elapsed += Time.deltaTime;
            if (flashTime <= 0f || elapsed >= flashes * flashTime)
            {
                label.alpha = minAlpha;
                elapsed = 0f;
                return true;
            }

            float t = elapsed % flashTime;
            if (t < delay)
            {
                label.alpha = minAlpha;
            }
            else if (t < delay + fadeInTime)
            {
                label.alpha = Mathf.Lerp(minAlpha, maxAlpha, (t - delay) / fadeInTime);
            }
            else if (t < delay + fadeInTime + holdTime)
            {
                label.alpha = maxAlpha;
            }
            else
            {
                label.alpha = Mathf.Lerp(maxAlpha, minAlpha, (t - delay - fadeInTime - holdTime) / fadeOutTime);
            }
            return false;
        }
    }
}
