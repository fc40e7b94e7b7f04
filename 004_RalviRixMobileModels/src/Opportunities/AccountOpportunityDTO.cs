using System.Collections.Generic;

namespace RalviRix.Mobile.Models.Opportunities
{
    /// <summary>
    /// One person (the caller or a family member) with the opportunities they are registered for.
    /// </summary>
    public class AccountOpportunityDTO
    {
        public int UserId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string PhotoUrl { get; set; }
        public IEnumerable<OpportunitySearchResultDTO> Opportunities { get; set; } = new List<OpportunitySearchResultDTO>();
    }
}
