using RalviRix.Interfaces.Enums;
using System;
using System.Collections.Generic;

namespace RalviRix.Mobile.Models.Opportunities
{
    /// <summary>
    /// One requested user's registration; RegistrationStatus is null when they are not
    /// registered. Check-in bounds are UTC.
    /// </summary>
    public class OpportunityRegistrationDTO
    {
        public int UserId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string PhotoUrl { get; set; }
        public RegistrationStatus? RegistrationStatus { get; set; }
        public DateTime? CheckInStart { get; set; }
        public DateTime? CheckInEnd { get; set; }
        public bool CheckedIn { get; set; }
        public bool? RegisteredForAllTimeSlots { get; set; }
        public IEnumerable<OpportunityRegistrationScheduleDTO> RegisterdForUpcomingTimeSlots { get; set; }
    }
}
