using UnityEngine;

namespace EvteLio.SpaceHulk.GUI
{
    /// <summary>
    /// While enabled, the sprite on the same GameObject pulses between minAlpha and full alpha;
    /// disabling it leaves the sprite opaque again.
    /// </summary>
    public class BlinkSprite : MonoBehaviour
    {
        [SerializeField]
        private float blinksPerSecond = 1f;

        [SerializeField]
        private float minAlpha = 0.2f;

        private UISprite sprite;
        private float elapsed;

        private void Awake()
        {
            sprite = GetComponent<UISprite>();
        }

        private void OnEnable()
        {
            elapsed = 0f;
        }

        private void Update()
        {
            if (sprite == null)
            {
                return;
            }
            elapsed += Time.deltaTime;
            // A cosine starting at 1, so a blink begins fully visible.
            float wave = (Mathf.Cos(elapsed * blinksPerSecond * 2f * Mathf.PI) + 1f) / 2f;
            sprite.alpha = Mathf.Lerp(minAlpha, 1f, wave);
        }

        private void OnDisable()
        {
            if (sprite != null)
            {
                sprite.alpha = 1f;
            }
        }
    }
}
