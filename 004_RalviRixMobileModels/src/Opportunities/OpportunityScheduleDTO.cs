using System;

namespace RalviRix.Mobile.Models.Opportunities
{
    /// <summary>
    /// One repeating schedule; StartTime and EndTime carry the time of day.
    /// </summary>
    public class OpportunityScheduleDTO
    {
        public string ShortDescription { get; set; }
        public string LongDescription { get; set; }
        public DateTimeOffset? StartDate { get; set; }
        public DateTimeOffset? EndDate { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
    }
}
