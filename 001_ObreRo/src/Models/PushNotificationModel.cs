/*
 * Data carried by a received push notification: the opportunity or story it concerns, its type,
 * and whether a toast should be shown.
 */
using RalviRix.Interfaces;

namespace ObreRo.Models
{
    public class PushNotificationModel
    {
        public int? OpportunityId { get; set; }
        
        public string OpportunityName { get; set; }
        
        public int? StoryId { get; set; }
        
        public PushNotificationType PushNotificationType { get; set; }
        
        public bool ShowToast { get; set; }
    }
}
