/*
 * Search criteria for opportunities: date range, keyword and categories, location and distance,
 * organization, category and tag IDs, and meeting and opportunity type.
 */
using RalviRix.Interfaces.Enums;
using System;
using System.Collections.Generic;

namespace RalviRix.Interfaces
{
	public interface IProjectSearchFilters
    {
        /// <summary>
        /// StartDate and EndDate are nullable, so either bound may be absent.
        /// </summary>
        OpportunityDateRange daterange { get; }
        DateTime? StartDate { get; }
        DateTime? EndDate { get; }
        string keyword { get; }
        IEnumerable<string> categories { get; }
        bool matchfriends { get; }
        bool FamilyOpportunities { get; }
        int? distance { get; }
        IEnumerable<int> AreasOfTheWorldIds { get; }
        IEnumerable<int> CustomCategoryIds { get; }
        IEnumerable<int> PartnerOrganizationIds { get; }
        /// <summary>
        /// Latitude, longitude and distance are nullable, so the location may be left out.
        /// </summary>
        double? latitude { get; }
        double? longitude { get; }
        int? ThirdPartyTagId { get; }
        /// <summary>
        /// Only these two members have setters, so callers can change them after the filters exist.
        /// </summary>
        OpportunityMeetingType MeetingType { get; set; }
        OpportunitySearchType OpportunityType { get; set; }
    }
}
