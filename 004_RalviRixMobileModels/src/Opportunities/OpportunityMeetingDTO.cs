/*
 * A named meeting with optional start and end; OpportunityDTO.Meetings lists these.
 */
using System;

namespace RalviRix.Mobile.Models.Opportunities
{
    public class OpportunityMeetingDTO
    {
        public string Name { get; set; }
        public DateTimeOffset? StartDate { get; set; }
        public DateTimeOffset? EndDate { get; set; }
    }
}
