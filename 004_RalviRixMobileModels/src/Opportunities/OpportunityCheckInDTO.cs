/*
 * Groups OpportunityCheckInUserDTO entries; Users has no default, so it stays null until assigned.
 */
using System.Collections.Generic;

namespace RalviRix.Mobile.Models.Opportunities
{
    public class OpportunityCheckInDTO
    {
        public List<OpportunityCheckInUserDTO> Users { get; set; }
    }
}
