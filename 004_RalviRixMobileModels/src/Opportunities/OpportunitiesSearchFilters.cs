using RalviRix.Interfaces;
using RalviRix.Interfaces.Enums;
using System;
using System.Collections.Generic;

namespace RalviRix.Mobile.Models.Opportunities
{
    /// <summary>
    /// Sent as query parameters named exactly as the properties; null values are left out.
    /// CustomCategoryIds holds tag ids. sort is one of relevant, newest, popular, date or random.
    /// </summary>
    public class OpportunitiesSearchFilters : IProjectSearchFilters
    {
        public OpportunityDateRange daterange { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public string keyword { get; set; }
        public IEnumerable<string> categories { get; set; }
        public bool matchfriends { get; set; }
        public bool FamilyOpportunities { get; set; }
        public int? distance { get; set; }
        public IEnumerable<int> AreasOfTheWorldIds { get; set; }
        public IEnumerable<int> CustomCategoryIds { get; set; }
        public IEnumerable<int> PartnerOrganizationIds { get; set; }
        public double? latitude { get; set; }
        public double? longitude { get; set; }
        public int? ThirdPartyTagId { get; set; }
        public OpportunityMeetingType MeetingType { get; set; }
        public OpportunitySearchType OpportunityType { get; set; }
        public string sort { get; set; }
    }
}
