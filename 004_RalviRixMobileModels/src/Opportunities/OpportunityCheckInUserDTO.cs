namespace RalviRix.Mobile.Models.Opportunities
{
    /// <summary>
    /// RegistrationScheduleId names the time slot for repeating types; CheckedIn false undoes a
    /// check-in.
    /// </summary>
    public class OpportunityCheckInUserDTO
    {
        public int UserId { get; set; }
        public int? RegistrationScheduleId { get; set; }
        public bool CheckedIn { get; set; }
    }
}
