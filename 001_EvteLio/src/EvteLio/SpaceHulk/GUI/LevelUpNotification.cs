/*
 * Shows queued level-up notifications one at a time. Queue stores the title, description and type
 * in a Hashtable and tries to start the next one, while the reading flag blocks a second start as
 * long as one is on screen. A coroutine shows the panel, plays the appear animation, waits, plays
 * the disappear animation, hides the panel and then calls ReadNextNotification, which drains the
 * queue in order. Awake sets the static Instance.
 */
using System.Collections;
using System.Collections.Generic;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;
using UnityEngine;

namespace EvteLio.SpaceHulk.GUI
{
    public class LevelUpNotification : MonoBehaviour
    {
        [SerializeField] private UILabel titleLabel;
        [SerializeField] private UILabel descriptionLabel;
        [SerializeField] private UIPanel panel;
        [SerializeField] private UISprite iconSprite;


        /// <summary>
        /// Set from the moment a notification is taken until HideCurrent runs; ReadNextNotification
        /// returns early while it is set.
        /// </summary>
        private bool reading;
        public enum NotificationType
        {
            LevelUpUnlock
        }

        private OnContinueDelegate onContinueHandler;

        private List<object> notifications = new List<object>();
        /// <summary>
        /// Seconds from the panel appearing until the disappear animation starts; the appear
        /// animation plays within this time.
        /// </summary>
        private float displayDuration = 3.56f;

        private void Awake()
        {
            Instance = this;
            panel.alpha = 0;
        }

        private void ReadNextNotification()
        {
            if (reading)
                return;

            if (notifications.Count > 0)
            {
                reading = true;
                object notification = notifications[0];
                // Entries are taken from the front, so notifications show first in, first out.
                notifications.RemoveAt(0);

                var data = notification as Hashtable;
                if (data != null)
                {
                    ShowNotification(data);
                }
            }
        }

        private void ShowNotification(Hashtable data)
        {
            // Passes empty strings and LevelUpUnlock as the defaults, and ReadNextNotification as
            // the continuation that chains the queue.
            ShowNotification(
                data.Read<string>("title", string.Empty),
                data.Read<string>("description", string.Empty),
                data.Read<NotificationType>("notificationType", NotificationType.LevelUpUnlock),
                ReadNextNotification
                );
        }

        private void ShowNotification(string title, string description, NotificationType notificationType, OnContinueDelegate onContinueHandler)
        {
            this.onContinueHandler = onContinueHandler;

            titleLabel.text = title;
            descriptionLabel.text = description;

            StartCoroutine(ShowNotificationCoroutine(displayDuration));
        }

        private void AddNotification(Hashtable data)
        {
            notifications.Add(data);
        }

        private void HideCurrent()
        {
            panel.alpha = 0;
            reading = false;
        }

        public void Queue(string title, string description, NotificationType notificationType)
        {
            Hashtable data = new Hashtable();
            data["title"] = title;
            data["description"] = description;
            data["notificationType"] = notificationType;
            AddNotification(data);
            ReadNextNotification();
        }

        public void ClearNotifications()
        {
            notifications.Clear();
            HideCurrent();
            // Stopping the coroutine also drops its continuation, so nothing restarts the queue
            // after the clear.
            StopAllCoroutines();
        }

        private IEnumerator ShowNotificationCoroutine(float displayDuration)
        {
            panel.alpha = 1;
            float displayUntil = Time.time + displayDuration;

            // Plays through this object's legacy animation component, which has to hold both named
            // clips.
            animation.Play("LevelUpNotificationAppear");

            while (Time.time < displayUntil)
            {
                yield return null;
            }

            animation.Play("LevelUpNotificationDisappear");

            while (animation.isPlaying)
            {
                yield return null;
            }

            // HideCurrent clears reading before the continuation runs; otherwise
            // ReadNextNotification would return at once and the queue would stall.
            HideCurrent();

            if (onContinueHandler != null)
            {
                onContinueHandler();
            }
        }

        public static LevelUpNotification Instance
        {
            get;
            private set;
        }

        public delegate void OnContinueDelegate();
    }
}
