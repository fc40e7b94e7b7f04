using RalviRix.Interfaces.Enums;
using System;
using System.Collections.Generic;

namespace RalviRix.Mobile.Models.Opportunities
{
    /// <summary>
    /// A list card; RegistrationStatus and the check-in fields describe the caller's own
    /// registration and are null when there is none. Check-in bounds are UTC.
    /// </summary>
    public class OpportunitySearchResultDTO : OpportunityDTOBase
    {
        public string PictureThumbUrl { get; set; }
        public RegistrationStatus? RegistrationStatus { get; set; }
        public DateTime? CheckInStart { get; set; }
        public DateTime? CheckInEnd { get; set; }
        public bool? CheckedIn { get; set; }
        public IEnumerable<OpportunityRegistrationScheduleDTO> RegisterdForUpcomingTimeSlots { get; set; }
    }
}
