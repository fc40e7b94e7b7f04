/*
 * Checks whether check-in is open at a given UTC moment for three opportunity DTO types, each
 * applying the same window test.
 */
using System;
using RalviRix.Mobile.Models.Opportunities;

namespace RalviRix.Mobile.Api.Client
{
    public static class CheckInExtensions
    {
        /// <summary>
        /// False when the DTO or either window bound is null; both bounds are inclusive, so utcNow
        /// equal to CheckInEnd still counts.
        /// </summary>
        public static bool CheckInAvailable(this OpportunityRegistrationDTO dto, DateTime utcNow)
            => dto != null && dto.CheckInStart != null && dto.CheckInEnd != null 
                && utcNow >= dto.CheckInStart 
                && utcNow <= dto.CheckInEnd
                ;


        public static bool CheckInAvailable(this OpportunityRegistrationScheduleDTO dto, DateTime utcNow)
            => dto != null && dto.CheckInStart != null && dto.CheckInEnd != null
                && utcNow >= dto.CheckInStart
                && utcNow <= dto.CheckInEnd
                ;

        public static bool CheckInAvailable(this OpportunitySearchResultDTO dto, DateTime utcNow)
    => dto != null && dto.CheckInStart != null && dto.CheckInEnd != null
        && utcNow >= dto.CheckInStart
        && utcNow <= dto.CheckInEnd
        ;

    }
}
