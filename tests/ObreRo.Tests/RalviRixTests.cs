/*
 * Checks the check-in window arithmetic and the date and time texts that the RalviRix extension
 * methods build. Each test parses fixed times through D, calls the library and compares exact
 * results. The formatting tests run their call inside Invariant, so month names and AM/PM markers
 * do not depend on the machine's culture. The three DTO types share one check-in theory, which
 * holds them all to the same inclusive bounds.
 */
using System;
using System.Globalization;
using RalviRix.Interfaces;
using RalviRix.Mobile.Api.Client;
using RalviRix.Mobile.Models.Opportunities;
using Xunit;

namespace ObreRo.Tests
{
    /// <summary>
    /// Rules of the RalviRix libraries: the check-in window and the date texts the opportunity
    /// screens show.
    /// </summary>
    public class RalviRixTests
    {
        /// <summary>
        /// Null stays null, so the formatting theories can pass a missing start or end straight
        /// from InlineData. Parsing with the invariant culture makes texts like "09:00" read the
        /// same on any machine.
        /// </summary>
        static DateTime? D(string s) => s == null ? null : DateTime.Parse(s, CultureInfo.InvariantCulture);

        /// <summary>
        /// Swaps in the invariant culture only while format runs. The finally block restores the
        /// caller's culture even when format throws, so later tests see the original culture.
        /// </summary>
        static string Invariant(Func<string> format)
        {
            var culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            try { return format(); }
            finally { CultureInfo.CurrentCulture = culture; }
        }

        [Fact]
        public void CheckInWindowOpensHalfAnHourBeforeAndClosesAnHourAfter()
        {
            // A start of 09:00 and an end of 12:00 give 08:30 and 13:00: the window opens thirty
            // minutes before the start and closes one hour after the end.
            var (start, end) = ProjectScheduleHelper.CalculateCheckInWindow(D("2024-03-05 09:00").Value, D("2024-03-05 12:00").Value);
            Assert.Equal(D("2024-03-05 08:30"), start);
            Assert.Equal(D("2024-03-05 13:00"), end);
        }

        [Fact]
        public void CheckInWindowFromOffsetTimesIsInUtc()
        {
            var plus2 = TimeSpan.FromHours(2);
            // At +02:00, 09:00 and 12:00 are 07:00 and 10:00 UTC, so the window runs from 06:30 to
            // 11:00 with Kind Utc. The tuples compare Kind as well as value, because DateTime
            // equality ignores Kind.
            var (start, end) = ProjectScheduleHelper.CalculateCheckInWindow(
                new DateTimeOffset(2024, 3, 5, 9, 0, 0, plus2), new DateTimeOffset(2024, 3, 5, 12, 0, 0, plus2));
            Assert.Equal((D("2024-03-05 06:30"), DateTimeKind.Utc), (start, start.Kind));
            Assert.Equal((D("2024-03-05 11:00"), DateTimeKind.Utc), (end, end.Kind));
        }

        [Theory]
        [InlineData("registration")]
        [InlineData("slot")]
        [InlineData("card")]
        public void CheckInIsOpenFromWindowStartToWindowEndInclusive(string kind)
        {
            // Maps each InlineData name to a factory for one DTO type, so the same bound checks
            // below run against all three types.
            Func<DateTime?, DateTime?, DateTime, bool> available = kind switch
            {
                "registration" => (s, e, now) => new OpportunityRegistrationDTO { CheckInStart = s, CheckInEnd = e }.CheckInAvailable(now),
                "slot" => (s, e, now) => new OpportunityRegistrationScheduleDTO { CheckInStart = s, CheckInEnd = e }.CheckInAvailable(now),
                _ => (s, e, now) => new OpportunitySearchResultDTO { CheckInStart = s, CheckInEnd = e }.CheckInAvailable(now),
            };
            DateTime start = D("2024-03-05 08:30").Value, end = D("2024-03-05 13:00").Value;
            Assert.True(available(start, end, start));
            Assert.True(available(start, end, end));
            // One tick before the start or after the end is closed, which makes both bounds
            // inclusive.
            Assert.False(available(start, end, start.AddTicks(-1)));
            Assert.False(available(start, end, end.AddTicks(1)));
            // A missing end or a missing start closes check-in, even at an exact bound.
            Assert.False(available(start, null, start));
            Assert.False(available(null, end, end));
        }

        [Fact]
        public void CheckInIsClosedWithoutARegistration()
        {
            var now = DateTime.UtcNow;
            // These calls on null references must return false rather than throw, so
            // CheckInAvailable has to be an extension method that handles a null receiver.
            Assert.False(((OpportunityRegistrationDTO)null).CheckInAvailable(now));
            Assert.False(((OpportunityRegistrationScheduleDTO)null).CheckInAvailable(now));
            Assert.False(((OpportunitySearchResultDTO)null).CheckInAvailable(now));
        }

        [Theory]
        [InlineData(null, null, "TBD")]
        [InlineData("2024-03-05 09:00", null, "Mar 5 2024 9:00 AM ")]
        [InlineData("2024-03-05 09:00", "2024-03-05 11:30", "Mar 5 2024 9:00 AM - 11:30 AM ")]
        [InlineData("2024-03-05 09:00", "2024-03-06 14:00", "Mar 5 2024 9:00 AM - Mar 6 2024 2:00 PM ")]
        public void LongDisplayDateShowsOnlyTheEndTimeOnTheSameDay(string start, string end, string expected)
        {
            // When start and end fall on the same day, the end is shown as a time only. Every row
            // other than TBD ends with a space after the last time.
            Assert.Equal(expected, Invariant(() => D(start).GetLongDisplayDate(D(end))));
        }

        [Theory]
        [InlineData(null, null, "TBD")]
        [InlineData("2024-03-05 09:05", null, "09:05 AM")]
        [InlineData("2024-03-05 09:05", "2024-03-05 13:00", "09:05 AM - 01:00 PM")]
        public void DisplayTimeRangeUsesPaddedTwelveHourTimes(string start, string end, string expected)
        {
            // Hours and minutes are zero-padded to two digits, as in 09:05 and 01:00.
            Assert.Equal(expected, Invariant(() => D(start).GetDisplayTimeRange(D(end))));
        }

        [Theory]
        [InlineData(null, null, "TBD")]
        [InlineData("2024-03-05 09:00", null, "05/03")]
        [InlineData("2024-03-05 09:00", "2024-03-05 17:00", "05/03")]
        [InlineData("2024-03-05 09:00", "2024-03-07 17:00", "05/03 - 07/03")]
        public void DisplayDateRangeCollapsesASingleDay(string start, string end, string expected)
        {
            // Dates are written day first. An end on the start's day collapses to one date, just
            // like a missing end.
            Assert.Equal(expected, Invariant(() => D(start).GetDisplayDateRange(D(end))));
        }

        [Theory]
        [InlineData(null, null, "TBD")]
        [InlineData("2024-03-05 09:00", null, "Mar 05")]
        [InlineData("2024-03-05 09:00", "2024-03-05 17:00", "Mar 05")]
        [InlineData("2024-03-03 09:00", "2024-03-07 17:00", "Mar 03-07, 2024")]
        [InlineData("2024-03-30 09:00", "2024-04-02 17:00", "Mar 30-Apr 02, 2024")]
        [InlineData("2024-01-15 09:00", "2025-01-14 17:00", "Jan 15-Jan 14, 2025")]
        public void LongDisplayDateRangeNamesTheEndMonthUnlessItIsTheSame(string start, string end, string expected)
        {
            // The end keeps its month name unless month and year both match the start. The last
            // row has the same month a year apart and still names it. The year shown is the end's.
            Assert.Equal(expected, Invariant(() => D(start).GetLongDisplayDateRange(D(end))));
        }
    }
}
