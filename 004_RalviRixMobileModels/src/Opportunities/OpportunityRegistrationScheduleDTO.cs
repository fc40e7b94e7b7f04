using System;

namespace RalviRix.Mobile.Models.Opportunities
{
    /// <summary>
    /// One registered time slot; SlotCode matches OpportunityTimeSlotDTO.SlotCode. Check-in
    /// bounds are UTC.
    /// </summary>
    public class OpportunityRegistrationScheduleDTO
    {
        public int RegistrationScheduleId { get; set; }
        public string SlotCode { get; set; }
        public DateTime TimeSlot { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public DateTime? CheckInStart { get; set; }
        public DateTime? CheckInEnd { get; set; }
        public bool CheckedIn { get; set; }
    }
}
