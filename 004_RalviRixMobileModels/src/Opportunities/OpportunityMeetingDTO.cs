using System;

namespace RalviRix.Mobile.Models.Opportunities
{
    public class OpportunityMeetingDTO
    {
        public DateTimeOffset? StartDate { get; set; }
        public DateTimeOffset? EndDate { get; set; }
    }
}
