/*
 * Keeps a static Instance, set in Awake, which switches the hardware cursor between a default
 * texture and an attack texture; Awake also applies the default at once.
 */
using UnityEngine;

namespace EvteLio.SpaceHulk.GUI
{
    public class CursorManager : MonoBehaviour
    {
        [SerializeField] private Texture2D defaultCursor;
        [SerializeField] private Texture2D attackCursor;

        public static CursorManager Instance { get; private set; }

        private void Awake()
        {
            Instance = this;
            SetDefaultCursor();
        }

        public void SetDefaultCursor()
        {
            // The hotspot is in pixels from the texture's top-left corner.
            Cursor.SetCursor(defaultCursor, new Vector2(3, 1), CursorMode.Auto);
        }

        public void SetAttackCursor()
        {
            // The attack cursor's hotspot is its centre, for example (16, 16) on a 32x32 texture.
            Cursor.SetCursor(attackCursor, new Vector2(attackCursor.width, attackCursor.height) * 0.5f, CursorMode.Auto);
        }

        /// <summary>
        /// This clears Instance only when this object is still the current instance.
        /// </summary>
        private void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }
    }
}
