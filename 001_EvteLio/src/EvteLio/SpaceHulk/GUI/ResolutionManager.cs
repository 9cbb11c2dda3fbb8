using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace EvteLio.SpaceHulk.GUI
{
    /// <summary>
    /// Screen resolution for the video options: the resolutions the screen offers (each size once)
    /// and changing the resolution. A change takes effect at the end of the frame, so the result
    /// is reported through a callback.
    /// </summary>
    public class ResolutionManager : MonoBehaviour
    {
        private static ResolutionManager instance;

        public static ResolutionManager Instance
        {
            get
            {
                if (instance == null)
                {
                    GameObject host = new GameObject("ResolutionManager");
                    DontDestroyOnLoad(host);
                    instance = host.AddComponent<ResolutionManager>();
                }
                return instance;
            }
        }

        /// <summary>
        /// The screen's resolutions, smallest first, without duplicate sizes.
        /// </summary>
        public List<Resolution> GetPossibleResolutins()
        {
            List<Resolution> list = new List<Resolution>();
            foreach (Resolution resolution in Screen.resolutions)
            {
                if (!list.Exists(r => r.width == resolution.width && r.height == resolution.height))
                {
                    list.Add(resolution);
                }
            }
            list.Sort((a, b) => a.width != b.width ? a.width.CompareTo(b.width) : a.height.CompareTo(b.height));
            return list;
        }

        public bool IsCurrent(Resolution resolution)
        {
            return resolution.width == Screen.width && resolution.height == Screen.height;
        }

        public bool IsFullScreen()
        {
            return Screen.fullScreen;
        }

        /// <summary>
        /// Switches to the size and mode; the callback gets true when something changed.
        /// </summary>
        public void UpdateResolution(int width, int height, bool fullscreen, Action<bool> onDone)
        {
            bool changed = width != Screen.width || height != Screen.height || fullscreen != Screen.fullScreen;
            if (changed)
            {
                Screen.SetResolution(width, height, fullscreen);
                SystemSettings.Instance.Fullscreen = fullscreen;
            }
            StartCoroutine(ReportAfterFrame(changed, onDone));
        }

        private IEnumerator ReportAfterFrame(bool changed, Action<bool> onDone)
        {
            yield return new WaitForEndOfFrame();
            if (onDone != null)
            {
                onDone(changed);
            }
        }
    }
}
