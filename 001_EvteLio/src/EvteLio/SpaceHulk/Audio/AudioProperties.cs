/*
 * A serializable bundle of per-sound playback settings that AudioHandler's PlayAudio overload
 * unpacks onto a pooled channel's AudioSource.
 */
using System;
using UnityEngine;

namespace EvteLio.SpaceHulk.Audio
{
    [Serializable]
    public class AudioProperties
    {
        /// <summary>
        /// It has no initializer, so it is 0; together with defaultMaxDistance it makes
        /// minMaxDistance below start as (0, 100).
        /// </summary>
        public static float defaultMinDistance;
        public static float defaultMaxDistance = 100.0f;

        [SerializeField]
        private AudioPriority priority = AudioPriority.Standard;

        public AudioPriority Priority
        {
            get { return priority; }
            set { priority = value; }
        }

        [SerializeField]
        private AudioClipType clipType;

        public AudioClipType ClipType
        {
            get { return clipType; }
            set { clipType = value; }
        }

        [SerializeField]
        private Vector2 minMaxPitch = Vector2.zero;
        [SerializeField]
        private bool usePitchVariation;

        /// <summary>
        /// Returns zero unless usePitchVariation is set, and AudioSourceWrapper reads a zero vector
        /// as a pitch of 1.0.
        /// </summary>
        public Vector2 MinMaxPitch
        {
            get
            {
                if (usePitchVariation)
                {
                    return minMaxPitch;
                }
                else
                {
                    return Vector2.zero;
                }
            }
            set { minMaxPitch = value; }
        }


        /// <summary>
        /// Range only limits the Inspector slider; the setter accepts any value, and the wrapper
        /// multiplies this value by the category volume from SystemSettings.
        /// </summary>
        [SerializeField, Range(0.0f, 1.0f)]
        private float volume = 1.0f;

        public float Volume
        {
            get { return volume; }
            set { volume = value; }
        }

        [SerializeField]
        private Vector2 minMaxDistance = new Vector2(defaultMinDistance, defaultMaxDistance);

        public Vector2 MinMaxDistance
        {
            get { return minMaxDistance; }
            set { minMaxDistance = value; }
        }

        [SerializeField]
        private float maxDistance = defaultMaxDistance;

        public float MaxDistance
        {
            get { return maxDistance; }
            set { maxDistance = value; }
        }

        [SerializeField]
        private bool isLoop;

        public bool IsLoop
        {
            get { return isLoop; }
            set { isLoop = value; }
        }

        /// <summary>
        /// It is not serialized, so it is null unless set from code; null makes the sound play at
        /// the given position instead of following an object.
        /// </summary>
        private GameObject attachAudioToObject;

        public GameObject AttachAudioToObject
        {
            get { return attachAudioToObject; }
            set { attachAudioToObject = value; }
        }
    }
}
