/*
 * Shows a single notification that slides in from y=58 to y=-58, stays for five seconds, slides
 * back, deactivates and then runs an optional continue handler. One scene instance is stored in a
 * static property so that the static Show and HideCurrent methods can reach it. Queue instead
 * passes the fields as a Hashtable to NotificationManager, and shows the notification at once only
 * when no manager exists. All movement comes from LateUpdate easing the position toward
 * targetPosition.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Vectrosity;
using EvteLio.Helpers;
using EvteLio.SpaceHulk;

namespace EvteLio.SpaceHulk.GUI
{
    public class GlobalNotification : MonoBehaviour
    {
        [SerializeField]
        UISprite backSprite = null;

        [SerializeField]
        UILabel headingLabel = null;

        [SerializeField]
        UILabel descriptionLabel = null;

        [SerializeField]
        UIPanel panel = null;

        [SerializeField]
        UISprite iconTexture = null;

        [SerializeField]
        UISprite typeIconSprite = null;

        [SerializeField]
        UILabel subHeadingLabel = null;

        /// <summary>
        /// Set by Awake, so the last GlobalNotification to wake is the one used. The static methods
        /// dereference it and need Awake to have run first.
        /// </summary>
        static GlobalNotification instance
        {
            get;
            set;
        }

        float displayDuration = 5.0f;
        /// <summary>
        /// Time when the slide-out begins. OnEnable sets it, and HideCurrent moves it into the
        /// past.
        /// </summary>
        float displayUntil = -1f;

        public delegate void OnContinueDelegate();
        OnContinueDelegate onContinueHandler = null;

        Vector3 targetPosition = Vector3.zero;

        void Awake()
        {
            instance = this;
            // The object starts hidden; activating it later runs OnEnable, which resets the
            // position and the timer.
            IngameGUIManager.SetActive(gameObject, false);
        }

        void OnEnable()
        {
            this.transform.localPosition = new Vector3(0, 58, -200);
            targetPosition = new Vector3(0, -58, -200);
            displayUntil = Time.time + displayDuration;
        }

        void ShowNotication(string heading, string subHeading, string description, string iconName, NotificationType iconType, OnContinueDelegate onContinueHandler)
        {
            this.onContinueHandler = onContinueHandler;

            this.headingLabel.text = heading;
            this.subHeadingLabel.text = subHeading;
            this.descriptionLabel.text = description;

            // The type icon is set for Add, MultiplayerMessage and LevelUpMessage only. Unlock
            // leaves whatever sprite name was set last.
            if (iconType == NotificationType.Add)
            {
                this.typeIconSprite.spriteName = "PlusIcon";
            }
            else if (iconType == NotificationType.MultiplayerMessage)
            {
                var spriteName = "MPIcon";
                // Only FR, IT, ES and RU have their own multiplayer icon; every other language
                // keeps "MPIcon".
                switch (Localizer.Language)
                {
                    case "FR": spriteName = "MPIcon-FR"; break;
                    case "IT": spriteName = "MPIcon-IT"; break;
                    case "ES": spriteName = "MPIcon-ES"; break;
                    case "RU": spriteName = "MPIcon-RU"; break;
                }
                this.typeIconSprite.spriteName = spriteName;
            }
            else if (iconType == NotificationType.LevelUpMessage)
            {
                this.typeIconSprite.spriteName = "UnlockedIcon";
            }

            // The icon is shown only for a non-null, non-empty name and an assigned sprite;
            // otherwise it is hidden.
            if (iconName != string.Empty && iconName != null && iconTexture != null)
            {
                this.iconTexture.spriteName = iconName;
                this.iconTexture.enabled = true;
            }
            else
            {
                this.iconTexture.enabled = false;
            }

            IngameGUIManager.SetActive(gameObject, true);
        }

        /// <summary>
        /// The Hashtable keys written here are the fields that NotificationManager receives.
        /// Without a manager, an error is logged and the notification is shown immediately,
        /// replacing any that is currently displayed.
        /// </summary>
        public static void Queue(string heading, string subHeading, string description, string iconName, NotificationType iconType)
        {
            
            // Queue this notification
            if (NotificationManager.Instance != null)
            {
                Hashtable responseTable = new Hashtable();
                responseTable["heading"] = heading;
                responseTable["subHeading"] = subHeading;
                responseTable["description"] = description;
                responseTable["iconName"] = iconName;
                responseTable["iconType"] = iconType;

                NotificationManager.AddNotification(responseTable);
            }
            else
            {
                Debug.LogError("NotificationManager.Instance is null ! Check you added the component to the scene !");
                Show(heading, subHeading, description, iconName, iconType);
            }
        }

        public static void Show(string heading, string subHeading, string description, string iconName, NotificationType iconType)
        {
            instance.ShowNotication(heading, subHeading, description, iconName, iconType, null);
        }

        public static void Show(string heading, string subHeading, string description, string iconName, NotificationType iconType, OnContinueDelegate onContinueHandler)
        {
            instance.ShowNotication(heading, subHeading, description, iconName, iconType, onContinueHandler);
        }

        /// <summary>
        /// Setting displayUntil to 0 makes the next LateUpdate start the slide-out.
        /// </summary>
        public static void HideCurrent()
        {
            instance.displayUntil = 0f;
        }

        /// <summary>
        /// Runs every frame while active. Once time is up, the target becomes the start position.
        /// The object deactivates before the handler runs, as soon as it is within one unit of
        /// y=58.
        /// </summary>
        void LateUpdate()
        {
            if (Time.time > displayUntil)
            {
                this.targetPosition = new Vector3(0, 58, -200);

                if (this.transform.localPosition.y > 57)
                {
                    IngameGUIManager.SetActive(gameObject, false);
                    if (onContinueHandler != null) onContinueHandler();
                    return;
                }
            }

            // The factor is deltaTime times 5. At 60 fps each frame covers about 8.3% of the
            // remaining gap, so crossing the 116 units to within one unit takes about 55 frames,
            // or roughly 0.9 s.
            this.transform.localPosition = Vector3.Lerp(this.transform.localPosition, targetPosition, Time.deltaTime * 5);
        }

        public enum NotificationType
        {
            Unlock, 
            MultiplayerMessage,
            LevelUpMessage,
            Add,
        }
    }
}
