/*
 * Extension methods that turn an opportunity's start date, end date or any given offset date into
 * a DateTime for display. All three date methods pass through Convert, which keeps the clock time
 * stored in the offset and drops the offset itself.
 */
using System;
using RalviRix.Mobile.Helpers;
using RalviRix.Mobile.Models;
using RalviRix.Mobile.Models.Opportunities;
using RalviRix.Mobile.Models.Opportunities.BreakTime;

namespace ObreRo
{
    public static class TimeZoneExtensions
    {
        /// <summary>
        /// A null or empty id gives the local zone; any other id is looked up in the system time
        /// zones.
        /// </summary>
        private static TimeZoneInfo GetTimeZoneInfo(string timeZone)
        {
            return string.IsNullOrEmpty(timeZone) ? TimeZoneInfo.Local : TimeZoneInfo.FindSystemTimeZoneById(timeZone);
        }

        /// <summary>
        /// Null input gives null. For example, 09:00 at +02:00 comes back as 09:00 and is not
        /// shifted to the device's zone.
        /// </summary>
        private static DateTime? Convert(DateTimeOffset? date, string timeZone)
        {
            if (!date.HasValue) { return null; }

            // Ignore timeZone and just use the DateTime as given
            return date.Value.DateTime;
        }

        public static DateTime? GetLocalStartDate(this OpportunityDTOBase model)
        {
            return Convert(model?.StartDate, model?.TimeZone);
        }

        public static DateTime? GetLocalEndDate(this OpportunityDTOBase model)
        {
            return Convert(model?.EndDate, model?.TimeZone);
        }

        public static DateTime? GetLocalTime(this OpportunityDTOBase model, DateTimeOffset? date)
        {
            return Convert(date, model?.TimeZone);
        }

        /// <summary>
        /// Reads the abbreviation stored on the model. Unlike the date methods, this one needs a
        /// non-null model.
        /// </summary>
        public static string GetTimeZoneAbbreviation(this OpportunityDTOBase model)
        {
            return model.TimeZoneAbbr;
        }
    }
}
