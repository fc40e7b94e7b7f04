using System.Collections.Generic;

namespace RalviRix.Mobile.Models.Opportunities
{
    /// <summary>
    /// AllTimeSlots takes every slot; otherwise SelectedTimeSlots lists the chosen slot codes.
    /// </summary>
    public class OpportunityUpdateTimeSlotsDTO
    {
        public bool AllTimeSlots { get; set; }
        public List<string> SelectedTimeSlots { get; set; }
    }
}
