/*
 * Formats nullable start/end pairs into display strings, each returning "TBD" without a start, and
 * serializes dates in round-trip "o" form.
 */
using System;
namespace RalviRix.Mobile.Api.Client
{
    public static class DateTimeExtensions
    {
		/// <returns>The long display date.</returns>
		/// <param name="startDate">Start date.</param>
		/// <param name="endDate">End date.</param>
		public static string GetLongDisplayDate(this DateTime? startDate, DateTime? endDate)
        {
            if (!startDate.HasValue) return "TBD";
            // timeZone stays empty, so every string built below ends with one trailing space.
            var timeZone = string.Empty;
            if (!endDate.HasValue)
            {
                return $"{startDate.Value.ToString("MMM d yyyy h:mm tt")} {timeZone}";
            }
            // Only calendar dates are compared, so a same-day range shows the end as time only,
            // e.g. 9:00 AM to 5:30 PM gives "<start> - 5:30 PM ".
            if (startDate.Value.Date == endDate.Value.Date)
            {
                return $"{startDate.Value.ToString("MMM d yyyy h:mm tt")} - {endDate.Value.ToString("h:mm tt")} {timeZone}";
            }
            return $"{startDate.Value.ToString("MMM d yyyy h:mm tt")} - {endDate.Value.ToString("MMM d yyyy h:mm tt")} {timeZone}";
        }

        public static string GetDisplayTimeRange(this DateTime? startDate, DateTime? endDate)
        {
            if (!startDate.HasValue) return "TBD";
            // "hh" pads hours to two digits, e.g. 9:05 AM to 1:30 PM gives "09:05 AM - 01:30 PM";
            // AM/PM text follows the current culture.
            var result = startDate.Value.ToString("hh:mm tt");
            if (endDate.HasValue)
                result = $"{result} - {endDate.Value.ToString("hh:mm tt")}";

            return result;
        }

        public static string GetDisplayDateRange(this DateTime? startDate, DateTime? endDate)
        {
            if (!startDate.HasValue) return "TBD";
            // An end on the same calendar day as the start adds nothing, so a one-day range prints
            // a single "dd/MM".
            var result = startDate.Value.ToString("dd/MM");
            if (endDate.HasValue)
            {
                if (endDate.Value.Date != startDate.Value.Date)
                {
                    result = $"{result} - {endDate.Value.ToString("dd/MM")}";
                }
            }
            return result;
        }

        public static string GetLongDisplayDateRange(this DateTime? startDate, DateTime? endDate)
        {
            if (!startDate.HasValue) return "TBD";
            var result = startDate.Value.ToString("MMM dd");
            if (endDate.HasValue)
            {
                if (endDate.Value.Date != startDate.Value.Date)
                {
                    // Same month and year drops the end month name, e.g. "Mar 03-07, 2024"; otherwise "Mar
                    // 30-Apr 02, 2024". The year shows only after the end date.
                    result = $"{result}-{(endDate.Value.Month == startDate.Value.Month && endDate.Value.Year == startDate.Value.Year ? endDate.Value.ToString("dd, yyyy") : endDate.Value.ToString("MMM dd, yyyy"))}";
                }
            }
            return result;
        }

        /// <summary>
        /// The "o" format keeps the offset, and for DateTime the Kind sets the suffix: "Z" for Utc,
        /// an offset for Local, none for Unspecified.
        /// </summary>
        public static string ToJsonDate(this DateTimeOffset dateTimeOffset) => dateTimeOffset.ToString("o");
        public static string ToJsonDate(this DateTime dateTime) => dateTime.ToString("o");
    }
}
