/*
 * Sends in-game notifications through the game's NotificationsManager, choosing an icon sprite for
 * each NotificationType. Icon sprites are decoded from cpa_resources byte arrays on first use and
 * kept in static fields for later calls.
 */
using MelonLoader;
using UnityEngine;
using UnityEngine.UI;

using Il2CppScheduleOne.UI.Phone;
using Il2CppScheduleOne.Money;
using Il2CppScheduleOne;
using Il2CppScheduleOne.Persistence;
using Il2CppScheduleOne.Employees;
using Il2CppScheduleOne.UI;

namespace CustomPhone
{
    public static class Notifications
    {
        public enum NotificationType
        {
            None = 0,
            Info = 1,
            Error = 2,
            BANK_TRANSFER_SUCCESS = 3,
        }

        static Sprite ICON_NONE = null;
        static Sprite ICON_INFO = null;
        static Sprite ICON_ERROR = null;
        static Sprite ICON_BANK_TRANSFER_SUCCESS = null;

        /// <summary>
        /// None and Info share the info sprite, Error uses the warning image and
        /// BANK_TRANSFER_SUCCESS the briefcase image; each sprite is built once and then reused.
        /// Any other value falls through to ICON_NONE, which is null.
        /// </summary>
        public static Sprite getIcon(NotificationType type)
        {
            switch (type)
            {
                case NotificationType.None:
                case NotificationType.Info:
                    if (ICON_INFO == null)
                    {
                        Texture2D texture = new Texture2D(2, 2);
                        ImageConversion.LoadImage(texture, cpa_resources.INFO_ICON_PNG);

                        ICON_INFO = Sprite.Create(
                            texture,
                            new Rect(0f, 0f, texture.width, texture.height),
                            new Vector2(0.5f, 0.5f)
                        );
                    }
                    return ICON_INFO;

                case NotificationType.Error:
                    if (ICON_ERROR == null)
                    {
                        Texture2D texture = new Texture2D(2, 2);
                        ImageConversion.LoadImage(texture, cpa_resources.WARNING_ICON_PNG);

                        ICON_ERROR = Sprite.Create(
                            texture,
                            new Rect(0f, 0f, texture.width, texture.height),
                            new Vector2(0.5f, 0.5f)
                        );
                    }
                    return ICON_ERROR;

                case NotificationType.BANK_TRANSFER_SUCCESS:
                    if (ICON_BANK_TRANSFER_SUCCESS == null)
                    {
                        Texture2D texture = new Texture2D(2, 2);
                        ImageConversion.LoadImage(texture, cpa_resources.BRIEFCASE_ICON_PNG);

                        ICON_BANK_TRANSFER_SUCCESS = Sprite.Create(
                            texture,
                            new Rect(0f, 0f, texture.width, texture.height),
                            new Vector2(0.5f, 0.5f)
                        );
                    }
                    return ICON_BANK_TRANSFER_SUCCESS;
            }

            return ICON_NONE;
        }

        /// <summary>
        /// Looks the manager up again on each call; if none exists it logs an error and sends
        /// nothing. type defaults to None, which shows the info icon.
        /// </summary>
        public static void SendNotification(string title, string message, NotificationType type = NotificationType.None)
        {
            MelonLogger.Msg("Sending notification: " + title + " - " + message);

            var notification_manager = UnityEngine.Object.FindObjectOfType<NotificationsManager>();
            if (notification_manager == null)
            {
                MelonLogger.Error("Could not find notifications manager.");
                return;
            }

            notification_manager.SendNotification(title, message, getIcon(type), 5f, true);
        }
    }
}
