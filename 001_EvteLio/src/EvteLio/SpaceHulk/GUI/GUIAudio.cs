/*
 * Holds the interface sound clips, assigned in the inspector, behind a static Instance so other
 * code can reach them without its own reference.
 */
using UnityEngine;

namespace EvteLio.SpaceHulk.GUI
{
    public class GUIAudio : MonoBehaviour
    {
        public AudioClip HoverSound;
        public AudioClip ClickSound;
        public AudioClip ImportantClickSound;
        public AudioClip MovementConfirm;
        public AudioClip MovementSelect;
        public AudioClip PanelAppear;
        public AudioClip PanelDisappear;
        public AudioClip TerminatorConfigurationSfx;
        [SerializeField] public AudioClip terminatorSelectPing;
        public AudioClip AchievementReachedSfx;
        public AudioClip CampaignSelectedSfx;
        [SerializeField] public AudioClip winMusic;
        [SerializeField] public AudioClip lossMusic;
        [SerializeField] public AudioClip interfaceImpactSfx;
        [SerializeField] public AudioClip interfaceMinorImpactSfx;
        [SerializeField] public AudioClip levelUpSfx;
        [SerializeField] public AudioClip xpCounterSfx;
        [SerializeField] public AudioClip flashRewardChestOpen;
        [SerializeField] public AudioClip flashRewardChestSuccess;
        [SerializeField] public AudioClip flashRewardChestEmpty;

        public static GUIAudio Instance { get; private set; }

        private void Awake()
        {
            // Whichever instance wakes last becomes Instance.
            Instance = this;
        }

        protected void OnDestroy()
        {
            // Clears the static only if it still points at this object, so destroying an older
            // copy does not unregister a newer one that has already taken over in Awake.
            if (Instance == this)
                Instance = null;
        }        
    }
}
