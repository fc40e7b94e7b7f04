/*
 * Push notification kinds with Display names and aliases, and push platforms, where iOS and
 * Android alias Apns and Fcm.
 */
using System.ComponentModel.DataAnnotations;

namespace RalviRix.Interfaces
{
    public enum PushNotificationType
    {
        Default = 0,
        [Display(Name = "Comment added")]
        CommentAdded = 1,
        [Display(Name = "Story submitted")]
        StorySubmitted = 2,
        Discussions = CommentAdded,
        Stories = StorySubmitted,
    }
    /// <summary>
    /// No member is zero, so the default value has no name; no member has value 7 or 8.
    /// </summary>
    public enum PushNotificationPlatformType
    {
        Wns = 1,
        Apns = 2,
        Mpns = 3,

        Fcm = 4,

        Adm = 5,
        Baidu = 6,
        FcmV1 = 9,
        iOS = Apns,
        Android = Fcm
    }
}
