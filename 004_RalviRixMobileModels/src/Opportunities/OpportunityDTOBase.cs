using RalviRix.Interfaces.Enums;
using System;
using System.Collections.Generic;

namespace RalviRix.Mobile.Models.Opportunities
{
    /// <summary>
    /// Fields shared by the full opportunity and a search result. Dates are in the opportunity's
    /// own time zone; Address, Schedules and Tags may be null.
    /// </summary>
    public class OpportunityDTOBase
    {
        public int OpportunityId { get; set; }
        public string Name { get; set; }
        public ProjectType Type { get; set; }
        public DateTimeOffset? StartDate { get; set; }
        public DateTimeOffset? EndDate { get; set; }
        public string TimeZone { get; set; }
        public string TimeZoneAbbr { get; set; }
        public bool IsPostponed { get; set; }
        public bool Virtual { get; set; }
        public int OrganizationId { get; set; }
        public string OrganizationName { get; set; }
        public string Url { get; set; }
        public bool CanCheckIn { get; set; }
        public OpportunityAddressDTO Address { get; set; }
        public IEnumerable<OpportunityScheduleDTO> Schedules { get; set; }
        public IEnumerable<OpportunityTagDTO> Tags { get; set; }
    }
}
